/*
 * Shows a loading screen whose intro text lists visible map modifiers plus a random tip, updates
 * its status line from loading-phase signals, and fades out when Finish is called. Activate resets
 * every alpha to 1 and stops any fade still running. FadeOut first fades the text over
 * fadetextframes frames, then sets the time of day and camera zoom target, then fades the whole
 * group over fadeframes frames and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UniRx;
using Zenject;

[Bind(Bind.From.ComponentInHierarchy)]
public class LoadingScreenController : MonoBehaviour
{
	public TextMeshProUGUI textLoading;
	public TextMeshProUGUI textIntro;

	public CanvasGroup textCanvas;
	public CanvasGroup textIntroCanvas;

	private CanvasGroup canvasGroup;
	[Inject] private Localization localization;
	[Inject] TipOfTheDayGenerator tipOfTheDayGenerator;
	[Inject] Signal.ForceVisibilityUpdate forceUpdate;
	[InjectOptional] MapInfo mapInfo;
	[InjectOptional] CameraController cameraController;

	public float fadetextframes = 60;
	public float fadeframes = 90;

	[Inject]
	void Init(Signal.LoadingPhaseChanged loadingPhaseChanged)
	{
		loadingPhaseChanged.AsObservable.Subscribe(Message).AddTo(this);
		// Every phase message updates the text, but the log only receives the latest message in
		// each 10-frame window.
		loadingPhaseChanged.AsObservable.SampleFrame(10).Subscribe(Debug.Log).AddTo(this);
	}

	void Message(string msg)
	{
		// Each phase message resets the time scale to 1.
		Time.timeScale = 1;
		if (textLoading != null)
			textLoading.text = msg;

	}

	public void Activate()
	{
		gameObject.SetActive(true);
		// Stops a pending FadeOut so a reactivated screen is not hidden by an earlier fade.
		StopAllCoroutines();
		if (textIntro != null && mapInfo != null)
			textIntro.text = mapInfo.CIs<ModifierInfo>().Select(TextForModifier).NotNull().Concat(new string[] { tipOfTheDayGenerator.GetRandomTip() }).Cat("<br><br>");
		if (canvasGroup != null) canvasGroup.alpha = 1;
		if (textCanvas != null) textCanvas.alpha = 1;
		if (textIntro != null) textIntro.alpha = 1;

	}

	void Start()
	{
		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		Activate();
	}

	private string TextForModifier(ModifierInfo mi)
	{
		// Returns null for hidden modifiers and for those with null or empty intro text.
		if (mi.Visible && mi.IntroText != null && mi.IntroText != string.Empty)
			return "<b>" + localization.Get(mi.Description) + "</b><br>" + localization.Get(mi.IntroText);
		return null;
	}

	public void Clear()
	{
		if (textLoading != null)
			textLoading.text = string.Empty;
	}

	public void Finish()
	{
		StartCoroutine(FadeOut());
	}

	private IEnumerator FadeOut()
	{
		yield return null;
		forceUpdate.Fire();
		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		if (cameraController != null)
		{
			cameraController.height = 1f;
			cameraController.heighttarget = 1f;
			cameraController.zoomSpeed = 1;
		}
		// Alpha drops by 1/fadetextframes per frame, so with 60 the text fades in about 60 frames;
		// the fade counts frames, not seconds.
		for (float alpha = 1f; alpha > 0f; alpha -= 1 / fadetextframes)
		{
			if (textCanvas != null) textCanvas.alpha = alpha;
			if (textIntro != null) textIntro.alpha = alpha;
			yield return null;
		}
		// After the text fade the screen stops blocking raycasts, so the UI beneath receives
		// clicks during the background fade.
		canvasGroup.blocksRaycasts = false;
		DayNight dayController = FindObjectOfType<DayNight>();

		if (dayController != null)
		{
			dayController.SetTime(0, 6);
			dayController.adjustday = true;
		}
		if (cameraController != null)
			cameraController.heighttarget = 0.5f;
		for (float alpha = 1f; alpha > 0f; alpha -= 1 / fadeframes)
		{
			gameObject.GetComponent<CanvasGroup>().alpha = alpha;
			yield return null;
		}
		if (cameraController != null)
		{
			cameraController.zoomSpeed = 3;
		}
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Ends on the first frame any key is pressed; callers yield on it to wait.
	/// </summary>
	public IEnumerator WaitForKeypress()
	{
		Message(localization.Get("UI.PressAnyKey"));
		while (!Input.anyKeyDown)
		{
			yield return null;
		}
	}

}
