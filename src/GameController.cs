/*
 * Game menu panel whose public methods are UI callbacks: follow the selected actor with the
 * camera, return to the main menu, quit, or open a bug report sheet.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using SRDebugger.Services;
using SRDebugger;
using SRF.Service;
using Signal;
using UniRx;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true)]

public class GameController: ModalPanel
{
	[Inject] private ZenjectSceneLoader sceneLoader;
    [Inject] private ClearWorldRequest clearWorld;

	// called by controller
	public void FollowSelected (CameraTarget cameraTarget)
	{
		cameraTarget.Follow (SettlerIPC.selectedActor.gameObject);
	}

	public override string ButtonID ()
	{
		return "Menu";
	}

	// start new game
	public void GoToMainMenu ()
	{
        // The clear request is fired before the main menu load is started.
        clearWorld.Fire();
		sceneLoader.LoadSceneAsync (SceneNames.MainMenu);
	}

	// quit game
	public void QuitGame ()
	{
		Application.Quit ();
	}

    public void BugReport()
    {
        SRDebug.Init();

        // The sheet is shown only when an input manager exists. Keys stay locked until the sheet's
        // callback runs and unlocks them.
        if (inputManager != null)
        {
            inputManager.SetKeysLocked(true);
            SRDebug.Instance.ShowBugReportSheet(_ => inputManager.SetKeysLocked(false));
        }
    }
}
