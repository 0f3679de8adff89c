/*
 * Shows a selected BackerRaftCC. Initialize stores it, and UpdateUI builds a title, a follow
 * button and two labels whose text providers are read again whenever infoPanelNewSelection fires.
 */
using UnityEngine;
using Zenject;
public class BackerRaftIPC : AbstractIPC
	{
	public BackerRaftCC selectedObject;

	[Inject] ObjectTypeRepo objectTypeRepo;
	[Inject] UIRepo uiRepo;
	[Inject] Signal.InfoPanelNewSelection infoPanelNewSelection;
	[Inject] Localization localization;

	public override void Initialize(object o)
		{
		selectedObject = (BackerRaftCC)o;
		}
		private string Title()
		{
		// A null anywhere along the Meta chain gives an empty title instead of throwing.
		return selectedObject?.Meta()?.type?.localizedName ?? string.Empty;
		}
	private string Desc()
		{
		return selectedObject?.Meta()?.type?.localizedDesc ?? string.Empty;
		}
	private string MoreInfo()
	{
		if (selectedObject != null)
		{
			// The text depends only on a raft being selected; every raft passes the same fixed
			// argument into the localized string.
			return localization.Get("Text.BackerRaft.Desc", "[your name here]");
		}
		return string.Empty;
	}

	public override void UpdateUI()
	{
		uiRepo.Title(gameObject).UIText(infoPanelNewSelection, Title);
		AddFollowButton(gameObject);
		uiRepo.Label(gameObject).UIText(infoPanelNewSelection, Desc).UIOverrideHeight(60);
		uiRepo.Label(gameObject).UIText(infoPanelNewSelection, MoreInfo).UIOverrideHeight(60);
	}
}
