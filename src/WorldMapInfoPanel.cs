/*
 * Shows a selected island in a panel: its name, one line with the terrain type and map size
 * descriptions, then an icon row for each optional modifier that has a description. Passing null
 * only removes the current panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class WorldMapInfoPanel : MonoBehaviour
{
	GameObject currentPanel;

	[Inject] Localization localization;
	[Inject] UIRepo uiRepo;

	public void SetIsland(Island i)
	{
		if (currentPanel != null)
		{
			Destroy(currentPanel);
		}

		if (i != null)
		{
			currentPanel = Instantiate(Resources.Load("ui/InfoBasePanel"), gameObject.transform.parent) as GameObject;

			uiRepo.Title(currentPanel).UIText(i.name);

			var all = i.modifiers.OfType<ModifierInfo>();
			// First throws if the island has no modifier in the TerrainType or MapSize group.
			uiRepo.Label(currentPanel).UIText($"{localization.Get(all.First(m => m.Group == "TerrainType").Description)}, {localization.Get(all.First(m => m.Group == "MapSize").Description)}");
			uiRepo.HR(currentPanel);
			foreach (var m in all)
			{
				if (m.Description == null || m.GroupIsMandatory) continue;
				// A modifier with no icon still gets a row, with a null texture.
				uiRepo.LabelIcon(currentPanel).UIIcon(m.Icon == null ? null : Resources.Load("icons/" + m.Icon) as Texture).UIText(localization.Get(m.Description));
			}
		}
	}
}
