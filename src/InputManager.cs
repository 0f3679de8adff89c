/*
 * Routes keyboard and selection input to the current UI action. Hotkeys are registered once in
 * Start as input button names mapped to callbacks, and Update polls them each frame unless
 * keysLocked is set. SetAction replaces the current action with one built by the factory, changing
 * the cursor and firing UIActionChanged, while DeactivateCurrentAction undoes those steps.
 * Selection signals are forwarded to the active action, which is cancelled after a click unless
 * control or shift is held or the action does not close after clicking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, 9)]
public class InputManager : MonoBehaviour
{
	public AbstractDo currentAction;

	/// <summary>
	/// Maps input button names to action type strings for SetAction; each entry becomes a key-down
	/// hotkey in AddHotkeys.
	/// </summary>
	private Dictionary<string, string> hotkeys = new Dictionary<string, string>
	{
		["Mine"] = "DoMine",
		["Grove"] = "DoGrove",
		["Farm"] = "DoFarm",
		["Rally"] = "DoRally",
		["Stockpile"] = "DoStockpile",
		["RemoveZone"] = "DoRemoveZone",
		["CancelOrder"] = "DoCancelOrder",
		["Load"] = "DoLoad"
	};

	[Inject] QuickSaver quickSaver;
	[Inject] UIActionFactory actionFactory;
	[Inject] InputUtil inputUtil;
	[Inject] CursorRepo cursorRepo;
	[Inject] GameSpeed speed;

	[InjectOptional] GameController gameController;
	[InjectOptional] WelmeraButtonLockerHighlighter highlighter;
	[InjectOptional] SelectionController selectionController;
	[InjectOptional] LinkOverlayToggler linkOverlayToggler;
	[InjectOptional] CameraController cameraController;
	[InjectOptional] CameraTarget cameraTarget;

	[Inject] Signal.InputBroadcast inputBroadcast;
	[Inject] Signal.UIActionChanged uIActionChanged;
	[Inject] Signal.SelectionChanged selectionChanged;
	[Inject] Signal.ToggleUIVisibility toggleUIVisibility;

	private GameObject UI_Canvas;

	/// <summary>
	/// When true, Update returns before polling any hotkey.
	/// </summary>
	public bool keysLocked = false;

	internal void SetKeysLocked(bool v)
	{
		keysLocked = v;
	}

	/// <summary>
	/// The old action is deactivated first so its cursor, button highlight and modal panels are
	/// reset; when one action replaces another, listeners see UIActionChanged twice.
	/// </summary>
	public AbstractDo SetAction(string v)
	{
		DeactivateCurrentAction();
		currentAction = actionFactory.FromTypeString(v);
		SetCursor(currentAction.CursorIcon());
		uIActionChanged.Fire();
		return currentAction;
	}

	public void DeactivateCurrentAction()
	{
		// Runs even when there is no current action; the remaining steps only run when one exists.
		ModalPanel.DeactivateAll();
		if (currentAction != null)
		{
			currentAction.Deactivate();
			SetCursor(cursorRepo.normal);
			// The highlight is cleared only when the action has a button id and a highlighter was
			// injected.
			if (currentAction.ButtonID() != null)
				if (highlighter != null) highlighter.SetButtonHighlighted(currentAction.ButtonID(), false);
			currentAction = null;
			uIActionChanged.Fire();
		}
	}

	public void CreateAction(string type)
	{
		SetAction(type);
	}

	void Start()
	{
		// The canvas is found by the GameObject name "Canvas"; if none matches, UI_Canvas stays
		// null and ToggleUI does nothing.
		UI_Canvas = FindObjectsOfType<Canvas>().FirstOrDefault(c => c.transform.name == "Canvas")?.gameObject;
		SetCursor(cursorRepo.normal);

		selectionChanged.AsObservable.Subscribe(e => OnSelect(e.Item1, e.Item2)).AddTo(this);
		// Broadcast input messages are treated as action type strings.
		inputBroadcast.AsObservable.Subscribe(m => SetAction(m)).AddTo(this);
		// Dictionary.Add throws on a repeated button name, so AddHotkeys must run only once.
		AddHotkeys();
	}

	void SetCursor(Texture2D tex)
	{
		// The cursor hotspot sits 3 pixels right and down from the texture's top-left corner.
		Cursor.SetCursor(tex, new Vector2(3, 3), CursorMode.Auto);
	}

	void AddHotkeys()
	{
		AddHotkeyDown("ToggleUI", ToggleUI);
		AddHotkeyDown("Pause", speed.Toggle);
		AddHotkeyDown("Cancel", CancelByHotkey);
		AddHotkeyDown("ToggleShowProductionLinks", () => linkOverlayToggler?.Toggle());
		AddHotkeyDown("QuickSave", () => quickSaver.Save());
		AddHotkeyDown("QuickLoad", () => quickSaver.Load());
		// Scroll keys use held-key polling so the camera moves every frame the key is down; they
		// are only registered when a CameraTarget is injected.
		if(cameraTarget != null)
		{
			AddHotkeyDown("CinematicCamera", cameraTarget.CinematicCamera);
			AddHotkey("ScrollUp", cameraTarget.ScrollUp);
			AddHotkey("ScrollDown", cameraTarget.ScrollDown);
			AddHotkey("ScrollLeft", cameraTarget.ScrollLeft);
			AddHotkey("ScrollRight", cameraTarget.ScrollRight);
		}
		foreach (var h in hotkeys.AsEnumerable())
		{
			// Each closure captures its own entry, so the "Farm" button calls SetAction("DoFarm").
			AddHotkeyDown(h.Key, () => SetAction(h.Value));
		}
	}

	/// <summary>
	/// Actions in OnKeyActions run every frame their button is held (GetButton); those in
	/// OnKeyDownActions run only on the frame it is pressed (GetButtonDown).
	/// </summary>
	Dictionary<string, Action> OnKeyActions = new Dictionary<string, Action>();
	Dictionary<string, Action> OnKeyDownActions = new Dictionary<string, Action>();

	private void ToggleUI()
	{
		if(UI_Canvas != null)
		{
			UI_Canvas.SetActive(!UI_Canvas.activeSelf);
			toggleUIVisibility.Fire(UI_Canvas.activeSelf);
		}
	}

	private void CancelByHotkey()
	{
		Cancel(true);
		selectionController?.ClearSelection();
	}

	void AddHotkey(string key, Action action)
	{
		OnKeyActions.Add(key, action);
	}
	void AddHotkeyDown(string key, Action action)
	{
		OnKeyDownActions.Add(key, action);
	}

	void Update()
	{
		if (keysLocked) return;
		foreach (var hotkeyaction in OnKeyActions)
		{
			if (Input.GetButton(hotkeyaction.Key)) hotkeyaction.Value();
		}
		foreach (var hotkeyaction in OnKeyDownActions)
		{
			if (Input.GetButtonDown(hotkeyaction.Key)) hotkeyaction.Value();
		}
	}

	/// <summary>
	/// With no action, modal panel or blueprint active, cancelling opens the game menu if openMenu
	/// is set and a GameController exists; otherwise it clears the action, calls ActivatePanel on
	/// the current modal panel if any, and clears the blueprint.
	/// </summary>
	public void Cancel(bool openMenu = true)
	{
		if (currentAction == null && ModalPanel.currentPanel == null && BlueprintManager.blueprint == null)
		{
			if (openMenu) gameController?.ActivatePanel();
		}
		else
		{
			DeactivateCurrentAction();
			ModalPanel.currentPanel?.ActivatePanel();
			BlueprintManager.Clear();
		}
	}

	void OnSelect(GameObject objects, IEnumerable<Tile> tiles)
	{
		currentAction?.OnSelect(objects, tiles);

		// Holding control or shift keeps the action active for further clicks, as does an action
		// whose CloseAfterClick is false.
		if (currentAction != null && !inputUtil.control() && !inputUtil.shift() && currentAction.CloseAfterClick())
		{
			Cancel(true);
		}
	}

	internal static bool MouseOnScreen()
	{
		// Valid positions are x in [0, width) and y in [0, height).
		return Input.mousePosition.x >= 0 && Input.mousePosition.x < Screen.width && Input.mousePosition.y >= 0 && Input.mousePosition.y < Screen.height;
	}
}
