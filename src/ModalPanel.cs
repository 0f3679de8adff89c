/*
 * Keeps at most one panel open, through the static currentPanel. ActivatePanel toggles: an active
 * panel is hidden and cleared. An inactive one first closes the current panel, then shows itself,
 * refreshes its UI and becomes current. In both cases the button matching ButtonID is highlighted
 * to match.
 */
using UnityEngine;
using Zenject;

public abstract class ModalPanel : MonoBehaviour
	{
	public static ModalPanel currentPanel = null;

	[Inject] WelmeraButtonLockerHighlighter highlighter;
	[InjectOptional] protected InputManager inputManager;
	public abstract string ButtonID();

	public virtual void UpdateUI() {}

	public void ActivatePanel()
		{
		try
			{
			if (gameObject == null)
				{
				return;
				}
			if (gameObject.activeSelf)
				{
				MakeActive();
				}
			else
				{
				MakeInactive();
				}
			UpdateButtonHighlight();
			}
		catch (System.Exception e)
			{
			Debug.LogError(e);
			}
		}

	void MakeInactive()
		{
		if (inputManager != null)
			{
			inputManager.DeactivateCurrentAction();
			}
		// Toggles the open panel, which, being active, hides itself before this one shows.
		DeactivateAll();

		if (gameObject != null)
			{
			gameObject.SetActive(true);
			}
		UpdateUI();
		currentPanel = this;
		}
	void MakeActive()
		{
		gameObject.SetActive(false);
		currentPanel = null;
		}

	void UpdateButtonHighlight()
		{
		if (highlighter == null)
			{
			return;
			}
		highlighter.SetButtonHighlighted(ButtonID(), gameObject.activeSelf);
		}

	public static void DeactivateAll()
		{
		if (currentPanel != null)
			{
			// ActivatePanel toggles, so calling it on the open panel closes it.
			currentPanel.ActivatePanel();
			}
		}

	public void Deactivate()
		{
		DeactivateAll();
		}

	public virtual void Start() {}
	}
