/*
 * Panel for a rally flag with a title and one button that clears the rally point through
 * RallySystem. Initialize stores the flag in a static field shared by all instances.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Signal;
using UnityEngine.Events;

public class RallyIPC : AbstractIPC
{
	public static RallyCC selectedFlag;
    [Inject] private RallySystem rallySystem;
    [Inject] private Localization localization;
	[Inject] private UIRepo uiRepo;

	public override void Initialize(object o)
	{
		selectedFlag = (RallyCC)o;
	}

	public override void UpdateUI()
	{
		uiRepo.Title(gameObject).UIText(localization.Get("UI.Recruitment"));
		AddFollowButton(gameObject);
		PanelRally();
	}

	void PanelRally()
	{
		var c = uiRepo.IconGridContainer(gameObject, 1);
		// The button acts on RallySystem directly and does not use selectedFlag.
		uiRepo.ButtonIcon(c).UIIcon("Close").UIAction(() => rallySystem.ClearRallyPoint()).UITooltip(() => new TooltipInfo("UI.Recruit"));
	}
}
