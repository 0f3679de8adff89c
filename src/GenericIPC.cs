/*
 * Shows a title, a description and one extra info line for any selected object that has no more
 * specific panel. Initialize stores the object, and UpdateUI builds the widgets once, bound to
 * delegates that re-read that object whenever InfoPanelNewSelection fires. The extra line prefers
 * mining info, then weight, then empty text.
 */
using System.Linq;
using UnityEngine;
using Zenject;
using Signal;

public class GenericIPC : AbstractIPC
{
	public GameObject selectedObject;

	[Inject] private ObjectTypeRepo objectTypeRepo;
	[Inject] private UIRepo uiRepo;
    [Inject] private Localization localization;
    [Inject] private InfoPanelNewSelection infoPanelNewSelection;

    public override void Initialize(object o)
		{
			selectedObject = (GameObject)o;
		}
			
			
	/// <summary>
	/// Each null-conditional step short-circuits, so a missing object, meta or type gives an empty
	/// string instead of an exception.
	/// </summary>
	string Title()			{ return selectedObject?.Meta()?.type?.localizedName ?? string.Empty; }
	string Desc()			{ return selectedObject?.Meta()?.type?.localizedDesc ?? string.Empty; }
			
	string MoreInfo()
	{
		// Both helpers return null rather than empty when they don't apply, which lets ?? pick the
		// first that does; a mineable object never shows its weight.
		return MiningInfo()	?? WeightInfo()	?? string.Empty;
	}
	string WeightInfo()
	{
        if (selectedObject !=null && selectedObject.Meta() != null && selectedObject.GetObjectType().itemInfo != null)
        {
            return localization.Get("UI.Weight") + ": " + selectedObject.GetObjectType().itemInfo.Weight;
		}
		return null;
	}

	string MiningInfo()
	{
        if (selectedObject != null && selectedObject.Meta() != null && selectedObject.CanBeMined())
        {
			if (localization == null) { throw new System.NullReferenceException("localization"); }
            var mineableContent = GetMineablesLeft();
            // With no resolvable names the label ends in a plain full stop; the colon and list,
            // e.g. "Stone, Iron", appear only when at least one name is found.
            if (mineableContent != null && mineableContent.Count() >= 1 )
            {
                return localization.Get("UI.CanBeMined") + ": " + mineableContent.Cat(", ");
            }
			else { return localization.Get("UI.CanBeMined") + "."; }
            
        }
        return null;
    }

    private System.Collections.Generic.IEnumerable<string> GetMineablesLeft()
    {
        // Duplicates are removed before lookup so each type is named once, and types with no repo
        // entry or no name are dropped by NotNull.
        var objects = ExtCollections.NotNull(ExtGameObject.AccessMineableContent(selectedObject));
        return objects
            .Distinct()
            .Select((l) =>
            {
                return objectTypeRepo.Get(l)?.localizedName;
            })
            .NotNull();
    }

    public override void UpdateUI()
		{
			// Method groups are passed instead of strings, so the text is recomputed for the
			// current selection on each signal while the widgets are reused.
			uiRepo.Title(gameObject).UIText(infoPanelNewSelection, Title);
			AddFollowButton(gameObject);
			uiRepo.Label(gameObject).UIText(infoPanelNewSelection, Desc).UIOverrideHeight(60);
			uiRepo.Label(gameObject).UIText(infoPanelNewSelection, MoreInfo).UIOverrideHeight(60);
		}

		}
