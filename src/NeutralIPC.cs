/*
 * Shows the name, faction and type, and description of a selected actor that belongs to neither
 * the player nor the enemy faction. Every text is a delegate re-read on InfoPanelNewSelection, and
 * the extra line is always empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Signal;

public class NeutralIPC : AbstractIPC
{
	public ActorCC selectedActor;
    [Inject] private ObjectTypeRepo objectTypeRepo;
    [Inject] private UIRepo uiRepo;
    [Inject] private Localization localization;
	[Inject] private TaskGroupRepo taskGroupRepo;
    [Inject] private InfoPanelNewSelection infoPanelNewSelection;

    public override void Initialize(object o)
	{
		selectedActor = (ActorCC)o;
	}

	/// <summary>
	/// Unlike Desc, this returns null when the actor or its meta is missing.
	/// </summary>
	string Title()                   { return selectedActor?.Meta()?.givenname; }
	/// <summary>
	/// Distinct placeholders separate the cases: "?" means no actor, "??" means an actor without
	/// meta, and otherwise the faction name is followed by the type name.
	/// </summary>
	string Type()                    { return selectedActor == null       ? "?" :
	                                          selectedActor.Meta() == null ? "??" :
	                                                                       selectedActor.faction.LocalizedName + " " + selectedActor.Meta().type?.localizedName
	                                ;}
	string Desc()                    { return selectedActor?.Meta()?.type?.localizedDesc ?? string.Empty; }
	string MoreInfo() { return string.Empty; }




	public override void UpdateUI()
	{
		uiRepo.Title(gameObject).UIText(infoPanelNewSelection, Title);
		AddFollowButton(gameObject);
		uiRepo.Label(gameObject).UIText(infoPanelNewSelection, Type);
		uiRepo.Label(gameObject).UIText(infoPanelNewSelection, Desc).UIOverrideHeight(60);
		uiRepo.Label(gameObject).UIText(infoPanelNewSelection, MoreInfo).UIOverrideHeight(60);
        
    }
	

}
