/*
 * Panel for a selected locomotive. A status button toggles the locomotive between running and
 * stopped, and its label and icon are bound to TrainStatusChanged. A second button destroys the
 * train and clears the selection. selectedLocomotive is static, so the last selection is shared by
 * every instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class TrainIPC : AbstractIPC {

	public static LocomotiveCC  selectedLocomotive;

	private Texture2D iconPlay, iconPause;
	[Inject] private UIRepo uiRepo;
	[Inject] private SelectionController selectionController;
	[Inject] private Signal.TrainStatusChanged trainStatusChanged;
	
	public override void Initialize(object o) {
		selectedLocomotive = (LocomotiveCC)o;
		trainStatusChanged.Fire();
	}
	
	public override void UpdateUI(){
		
		ExtGameObjectUI.UIText(uiRepo.Title(gameObject), "Train");
		AddFollowButton(gameObject);
		// TrainStatusIcon returns these fields, so they stay null until UpdateUI has loaded them.
		iconPlay  = Resources.Load<Texture2D>("icons/Right" );
        iconPause = Resources.Load<Texture2D>("icons/Pause" );
		uiRepo.HR(gameObject);

		var trainStatus = uiRepo.ButtonLabelIcon(gameObject);
		ExtGameObjectUI.UIText(trainStatus, trainStatusChanged, TrainStatus);
		ExtGameObjectUI.UIIcon(ExtGameObjectUI.UIAction(trainStatus,TrainToggle), trainStatusChanged, TrainStatusIcon);
		uiRepo.HR(gameObject);
		var destroy = uiRepo.ButtonLabelIcon(gameObject);
		ExtGameObjectUI.UIText(destroy,"Destroy train.");
		ExtGameObjectUI.UIIcon(ExtGameObjectUI.UIAction(destroy,DestroyTrain), "Close");
	}

	void DestroyTrain(){
		// A locomotive with no train skips the destroy step, but the selection is still cleared.
		var t = selectedLocomotive?.train;
		if(t != null) t.Destroy();
		selectionController.ClearSelection();
	}

	/// <summary>
	/// A running locomotive shows the play icon and a stopped one the pause icon.
	/// </summary>
	Texture TrainStatusIcon() => selectedLocomotive == null ? null : selectedLocomotive.active ?  iconPlay : iconPause;

	void TrainToggle(){
		selectedLocomotive.active = !selectedLocomotive.active;
		// Firing after the flip refreshes both the status text and the icon bound to this signal.
		trainStatusChanged.Fire();
	}

	string TrainStatus() => selectedLocomotive == null ? "No train" : selectedLocomotive.active ? "Go" : "Stop";
}
