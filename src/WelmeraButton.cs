/*
 * Clickable UI element that tints its icon, highlight image and raw image by state, and fades a
 * CanvasGroup on hover and press. Colour priority is disabled, then highlighted, then active, then
 * normal, and it is recomputed whenever one of the three setters runs. A press on an enabled
 * button plays a click sound, invokes onClicked and, when BroadcastMessageOnClick is set,
 * broadcasts it. Injection happens on the first press.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class WelmeraButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler

	{
	const float fadeTime = 0.1f;
	const float onHoverAlpha = 0.6f;
	const float onClickAlpha = 0.5f;
	CanvasGroup canvasGroup;
	public bool highlighted = false;
	public bool active = true;
	/// <summary>
	/// Hides Behaviour.enabled with a plain field. It drives only colour and input handling here,
	/// not whether Unity runs the component.
	/// </summary>
	public bool enabled = true;
	public bool colorRawImage = true;
	Image image;
	Image selecthighlightimage;
	RawImage rawimage;
	public UnityEvent onClicked = new UnityEvent();
	public string BroadcastMessageOnClick;
	public string Identifier;

	[Inject] Signal.SoundEvent soundEvent;
	[Inject] Signal.InputBroadcast inputBroadcast;

	bool injected = false;
	/// <summary>
	/// Injects at most once, on the first press that needs the signal fields.
	/// </summary>
	void RequireInjection()
		{
		if (!injected)
			{
			injected = true;
			this.Inject();
			}
		}

	void Awake()
		{
		canvasGroup = gameObject.AddSingleComponent<CanvasGroup>();
		canvasGroup.alpha = 1.0f;

		if (gameObject.transform.Find("Icon") != null)
			{
			image = gameObject.transform.Find("Icon").GetComponent<Image>();
			}

		// The highlight image is chosen in this order: an Image on this object, an Image on a
		// child named Highlight, then any Image in the children.
		if (GetComponent<Image>() != null)
			{
			selecthighlightimage = GetComponent<Image>();
			}
		else if (gameObject.transform.Find("Highlight") != null)
			{
			selecthighlightimage = gameObject.transform.Find("Highlight").GetComponent<Image>();
			}
		else if (GetComponentInChildren<Image>() != null)
			{
			selecthighlightimage = GetComponentInChildren<Image>();
			}

		rawimage = GetComponentInChildren<RawImage>();
		UpdateColor();
		}

	void Start()
		{
		SetButtonEnabled(enabled);
		}

	Color GetColor()
		{
		if (!enabled)
			{
			return UIRepo.COLORIMPOSSIBLE;
			}
		else if (highlighted)
			{
			return UIRepo.COLORHIGHLIGHTED;
			}
		else if (active)
			{
			return UIRepo.COLORSELECTED;
			}
		else
			{
			return UIRepo.COLORNORMAL;
			}
		}

	void UpdateColor()
		{
		if (rawimage != null && colorRawImage)
			{
			rawimage.color = GetColor();
			}
		if (image != null)
			{
			image.color = GetColor();
			}
		if (selecthighlightimage != null)
			{
			selecthighlightimage.color = GetColor();
			}
		}

	public void SetButtonHighlighted (bool _highlighted)
		{
		highlighted = _highlighted;
		UpdateColor();
		}

	public void SetButtonEnabled (bool _enabled)
		{
		enabled = _enabled;
		UpdateColor();
		}

	public void SetActive (bool _active)
		{
		active = _active;
		UpdateColor();
		}

	public virtual void OnPointerEnter(PointerEventData eventData)
		{
		// Only an enabled button fades on hover. Any running fade is stopped first, so the newest
		// fade wins.
		if (enabled && eventData.button == PointerEventData.InputButton.Left)
			{
			StopAllCoroutines();
			StartCoroutine(Util.FadeTo(canvasGroup, onHoverAlpha, fadeTime));
			}
		}

	public virtual void OnPointerExit(PointerEventData eventData)
		{
		// Stopping comes before the enabled check, so a fade already running is halted even on a
		// disabled button.
		StopAllCoroutines();
		if (enabled)
			{
			StartCoroutine(Util.FadeTo(canvasGroup, 1.0f, fadeTime));
			}
		}

	public virtual void OnPointerDown(PointerEventData eventData)
		{
		if (enabled)
			{
			RequireInjection();

			// The press drops alpha to 0.5 at once; release sets 0.6, the hover level, with no
			// fade.
			canvasGroup.alpha = onClickAlpha;
			soundEvent.Fire("Click", null);
			onClicked.Invoke();
			if (BroadcastMessageOnClick!=null && BroadcastMessageOnClick != string.Empty)
				{
				inputBroadcast.Fire(BroadcastMessageOnClick);
				}
			}
		}
	public virtual void OnPointerUp(PointerEventData eventData)
		{
		canvasGroup.alpha = onHoverAlpha;
		}
	}
