/*
 * Shows a house's inhabitants as a grid of fifteen buttons, colouring occupied slots as selected,
 * free capacity as normal and the rest as transparent. Clicking a slot evicts that inhabitant.
 * Icons and colours refresh on HouseInhabitantsChanged, which both Initialize and evictions fire.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using Zenject;
using Signal;

public class HouseIPC : AbstractIPC
{
	public HouseCC house;

	[Inject] private UIRepo uiRepo;
	[Inject] private HouseInhabitantsChanged houseInhabitantsChanged;
	private Color transparent = new Color(0,0,0,0);


	public override void Initialize(object o)
	{
		house = (HouseCC)o;
		// The grid is built once and shared across houses, so firing here makes it redraw for the
		// newly set house.
		houseInhabitantsChanged.Fire();
	}

	Texture InhabitantTexture(int i)
	{
		if (house != null)
		{
			var inhabitant = house.inhabitants.SafeGetByIndex(i);
			if (inhabitant != null && inhabitant.gameObject.Meta() != null)
			{
				return inhabitant.gameObject.GetObjectType().modelInfo.icon;
			}
		}
		return null;
	}

	void InhabitantToggle(int i)
	{
		// Removes the clicked inhabitant, who is then homeless; an index past the end removes
		// nothing, and the signal refreshes the grid either way.
		var evicted = house?.inhabitants.SafeGetByIndex(i);
		// The inhabitant is read before removal so that its link to the house can be cleared.
		if (evicted != null) evicted.house = null;
		if (house != null) house.inhabitants.SafeRemove(i); // it is an "or nothing" ^^
		houseInhabitantsChanged.Fire();
	}

	Color InhabitantColor(int i)
	{
		if (house == null) { return transparent; }
		// Example: capacity 4 with 2 inhabitants makes slots 0–1 selected, 2–3 normal and 4–14
		// transparent.
		if (i < house.inhabitants.Count())
		{
			return uiRepo.ColorSelected;
		}
		else if (i < house.type.HousingCapacity)
		{
			return uiRepo.ColorNormal;
		}
		else
		{
			return transparent;
		}
	}

	public override void UpdateUI()
	{
		uiRepo.Title(gameObject).UIText("House");
		AddFollowButton(gameObject);
		uiRepo.Label(gameObject).UIText("Inhabitants:");

		var inhabitantsGrid = uiRepo.IconGridContainer(gameObject, 3);
		for (int i = 0; i < 15; i++)
		{
			// Each button's closures need their own copy of the index.
			int _i = i;
			uiRepo.ButtonIcon(inhabitantsGrid)
				.UIIcon(houseInhabitantsChanged, () => InhabitantTexture(_i))
				.UIColorImage(houseInhabitantsChanged, () => InhabitantColor(_i))
				.UIDisableHighlight()
				.UIAction(() => InhabitantToggle(_i));
		}
	}
}
