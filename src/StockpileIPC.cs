/*
 * Info panel for a selected stockpile zone. It has a logistics status line refreshed every half
 * second and a grid of item-type buttons. Each button toggles acceptance and shows the stored
 * amount. Accept-all and refuse-all buttons follow. Each change goes through the zone's type
 * filter and then fires AcceptedGoodsChanged, which makes the grid re-read IsAccepted. Stored
 * counts refresh on StockpileInventoryChanged. Initialize fires the panel's signals and places a
 * new GameObject at the zone center as the follow target.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class StockpileIPC : AbstractIPC {
	
	[Inject] private UIRepo uiRepo;
	[Inject] private ItemTypes itemTypes;
	[Inject] private Localization localization;
	[Inject] private LogisticsSystemStatusUtil logisticsSystem;

	[Inject] private Signal.AcceptedGoodsChanged acceptedGoodsChanged;
	[Inject] private Signal.StockpileInventoryChanged stockpileInventoryChanged;
	[Inject] private Signal.IconGeneratorFinished iconGeneratorFinished;
	[Inject] private Signal.EveryHalfSecond everyHalfSecond;
	public StockpileZoneCC selectedStockpile;

	public override void Initialize(object o) {
		selectedStockpile = (StockpileZoneCC) o;
		acceptedGoodsChanged.Fire();
		stockpileInventoryChanged.Fire();
		iconGeneratorFinished.Fire();
		objectToFollow = new GameObject();
		// Falls back to the world origin when no stockpile was passed in.
		objectToFollow.transform.position = selectedStockpile?.GetCenter() ?? Vector3.zero;
	}

	private bool IsAccepted(ObjectType type){
		// A missing stockpile counts as accepting nothing.
		return selectedStockpile?.typeFilter.AcceptsType(type) ?? false;
	}

	private void ToggleGood(ObjectType type){
		selectedStockpile?.typeFilter.ToggleType(type);
		// The signal must fire after the toggle so that bound buttons re-evaluate against the new
		// filter state.
		acceptedGoodsChanged.Fire();
	}

	private string StoredAmount(ObjectType type){
		string ret = string.Empty;
		// Concatenating with an empty string turns the count into text, and a missing stockpile
		// shows "0".
		return ret + (selectedStockpile?.GetStoredAmount(type) ?? 0);
	}

	public override void UpdateUI(){
		ExtGameObjectUI.UIText(uiRepo.Title(gameObject), localization.Get("UI.Stockpile"));
		AddFollowButton(gameObject);
		AddLogisticsStatus();
		AddAcceptedGoods();
		AddAllOrNothing();
	}

	void AddLogisticsStatus(){
		var labelButton = uiRepo.ButtonLabelIcon(gameObject);
		ExtGameObjectUI.UIIcon(labelButton, "Logistics");
		// Color and text are re-read on every half-second tick, so the status follows the
		// logistics system without its own signal.
		ExtGameObjectUI.UIColorImage(labelButton,everyHalfSecond,()=>logisticsSystem.GetStatusColor(selectedStockpile));
		ExtGameObjectUI.UIText(labelButton,everyHalfSecond,()=>localization.Get(logisticsSystem.GetStatus(selectedStockpile)));
		ExtGameObjectUI.UITooltip(labelButton, () => new TooltipInfo("UI.LogisticsSystem"));
		uiRepo.HR(gameObject);
	}

	void AddAllOrNothing(){
		var gridGroup = uiRepo.IconGridContainer(gameObject, 1);
		// Each ExtGameObjectUI call receives the result of the inner one, which gives the same
		// button its icon, action, tooltip and active state.
		ExtGameObjectUI.UIActive(ExtGameObjectUI.UITooltip(ExtGameObjectUI.UIAction(ExtGameObjectUI.UIIcon(uiRepo.ButtonIcon(gridGroup), "check"), AcceptAll), "UI.AcceptAll"), true);
		ExtGameObjectUI.UIActive(ExtGameObjectUI.UITooltip(ExtGameObjectUI.UIAction(ExtGameObjectUI.UIIcon(uiRepo.ButtonIcon(gridGroup), "close"), RefuseAll), "UI.RefuseAll"), true);
	}

	void AddAcceptedGoods(){
		ExtGameObjectUI.UIText(uiRepo.Label(gameObject), localization.Get("UI.AcceptedGoods"));
		// The size argument is ceil(count/4)+1; for example, 10 item types give 3 + 1 = 4.
		var gridGroup = uiRepo.IconGridContainer(gameObject, Mathf.CeilToInt(itemTypes.Count()/4f) + 1);
		
		foreach(var type in itemTypes){
			var containerGroup = uiRepo.ButtonObjectType(gridGroup, type);
			// Each foreach iteration captures its own type, so every button toggles only its own
			// type.
			ExtGameObjectUI.UIAction(containerGroup, ()=>ToggleGood(type));
			ExtGameObjectUI.UIActive(containerGroup, acceptedGoodsChanged, ()=>IsAccepted(type));
			ExtGameObjectUI.UIText(containerGroup, stockpileInventoryChanged, ()=>StoredAmount(type));
		}
		uiRepo.DescriptionLine(gameObject, localization.Get("UI.AcceptedGoods.Help"));
	}

	void AcceptAll(){
		selectedStockpile?.typeFilter.SetAllToAccepted();
		acceptedGoodsChanged.Fire();
	}

	void RefuseAll(){
		selectedStockpile?.typeFilter.SetAllToRefused();
		acceptedGoodsChanged.Fire();
	}
}
