/*
 * Lets the player choose which item types the selected inserter accepts. A grid with one button
 * per item type toggles each type, and two buttons accept or refuse all types. Every change fires
 * AcceptedGoodsChanged, to which each good button's active state is bound, so the grid redraws.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using Signal;

public class InserterIPC : AbstractIPC
{
	public InserterCC selectedInserter;
	[Inject] private UIRepo uiRepo;
	[Inject] private ItemTypes itemTypes;
	[Inject] private AcceptedGoodsChanged acceptedGoodsChanged;
	[Inject] private StockpileInventoryChanged stockpileInventoryChanged;


	public override void Initialize(object o)
	{
		selectedInserter = (InserterCC)o;



		// Fire our different events, so that even if these values don't change the first time, at least our UI was updated initially.
		// Otherwise, our UI will be leftover with old data that got cached on it
		acceptedGoodsChanged.Fire();
		stockpileInventoryChanged.Fire();

        // The followed object is a new empty GameObject placed at the inserter, or at the origin
        // when there is none.
        objectToFollow = new GameObject();
        objectToFollow.transform.position = (selectedInserter?.transform.position) ?? Vector3.zero;
	}

	bool IsAccepted(ObjectType type)
	{
		// Comparing with true turns the null from a missing inserter into false, so every good
		// shows as inactive.
		return selectedInserter?.typeFilter.AcceptsType(type) == true;
	}
	void ToggleGood(ObjectType type)
	{
		if (selectedInserter != null) selectedInserter.typeFilter.ToggleType(type);
		acceptedGoodsChanged.Fire();
	}

	void AddLogisticsStatus()
	{
	}

	public override void UpdateUI()
	{
		uiRepo.Title(gameObject).UIText("Inserter");
		AddFollowButton(gameObject);
		AddLogisticsStatus();
		AddAcceptedGoods();
		AddAllOrNothing();
	}

	void AddAcceptedGoods()
	{
		uiRepo.Label(gameObject).UIText("Accepted goods:");
		// The size argument is the item count divided by four, rounded up, plus one: 10 types give
		// 3 + 1 = 4.
		var goodsGrid = uiRepo.IconGridContainer(gameObject, Mathf.CeilToInt(itemTypes.Count() / 4.0f) + 1);
		foreach (var type in itemTypes)
		{
			// Each iteration captures its own type, so every button toggles only its own good.
			uiRepo.ButtonObjectType(goodsGrid, type)
				.UIAction(() => ToggleGood(type))
				.UIActive(acceptedGoodsChanged, () => IsAccepted(type));
		}
		uiRepo.DescriptionLine(gameObject, "(Click on a good to accept it.)");
	}
	void AddAllOrNothing()
	{
		var c = uiRepo.IconGridContainer(gameObject, 1);
		// The icons and tooltip keys are fixed, and UIActive(true) shows both buttons as active
		// whatever the filter holds.
		uiRepo.ButtonIcon(c).UIIcon("check")
			.UIAction(AcceptAll)
			.UITooltip("UI.AcceptAll")
			.UIActive(true);
		uiRepo.ButtonIcon(c).UIIcon("close")
			.UIAction(RefuseAll)
			.UITooltip("UI.RefuseAll")
			.UIActive(true);
	}
	void AcceptAll()
	{
		if (selectedInserter != null) selectedInserter.typeFilter.SetAllToAccepted();
		acceptedGoodsChanged.Fire();
	}
	void RefuseAll()
	{
		if (selectedInserter != null) selectedInserter.typeFilter.SetAllToRefused();
		acceptedGoodsChanged.Fire();
	}
}
