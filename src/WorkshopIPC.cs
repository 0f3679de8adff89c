/*
 * Panel for a selected manual workshop. It has a status line refreshed every half second and a
 * fixed column of eight recipe buttons, each tied to one index into the workshop type's recipies.
 * A button's icon, label, tooltip and color are functions of that index, re-read on
 * WorkshopRecipieChanged. Indexes past the recipe count therefore render with no icon or label and
 * in transparent color. Clicking toggles the recipe in the workshop's jobs, propagates production
 * to targets and fires the signal. workshop is static and shared across instances.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class WorkshopIPC : AbstractIPC {

	/// <summary>
	/// Used for the status button's background and for recipe slots that have no recipe.
	/// </summary>
	private static Color Transparent = new Color(0, 0, 0, 0);
	public static ManualWorkshopCC workshop;
	
	[Inject] private ObjectTypeRepo objectTypeRepo;
	[Inject] private Localization localization;
	[Inject] private UIRepo uiRepo;
	[Inject] private Signal.WorkshopRecipieChanged workshopRecipieChanged;
	[Inject] private Signal.IconGeneratorFinished iconGeneratorFinished;
	[Inject] private Signal.SelectionChanged selectionChanged;
	[Inject] private Signal.InfoPanelNewSelection infoPanelNewSelection;
	[Inject] private Signal.EveryHalfSecond everyHalfSecond;
	[Inject] private RecipieUtil recipieUtil;

	public override void Initialize(object o) {
		workshop = (ManualWorkshopCC)o;
		workshopRecipieChanged.Fire();
	}

	string WorkshopName(){
		if(workshop == null) return "?";
		// "?" marks no selection, and "??" marks a workshop without metadata.
		if(workshop.Meta() == null) return "??";
		return workshop.GetObjectType().localizedName;
	}

	string WorkshopStatus(){
		// Returns a localization key, which UpdateUI passes through localization.Get for the text
		// and uses directly for the tooltip.
		if(workshop == null) return "Workshop.Status.Idle";
		return workshop.StatusString();
	}
	
	Color WorkshopStatusColor()
	{
		if(workshop == null) return uiRepo.ColorNormal;
		if(workshop.Warning()) return uiRepo.ColorWarning;
		return uiRepo.ColorSelected;
	}

	public override void UpdateUI()
	{
		ExtGameObjectUI.UIText(uiRepo.Title(gameObject), infoPanelNewSelection, WorkshopName);
		AddFollowButton(gameObject);

		var status = uiRepo.ButtonLabelIcon(gameObject);
		// The nested calls all configure the same status button: a transparent background, an
		// "Empty" icon, localized status text, a tooltip, and a color that turns to the warning
		// color when the workshop reports a warning.
		ExtGameObjectUI.UIColorText(ExtGameObjectUI.UITooltip(ExtGameObjectUI.UIText(ExtGameObjectUI.UIIcon(ExtGameObjectUI.UIColorImage(status, everyHalfSecond,()=>Transparent), "Empty"), everyHalfSecond, ()=>localization.Get(WorkshopStatus())), ()=>new TooltipInfo(WorkshopStatus())),everyHalfSecond,WorkshopStatusColor);
		
		uiRepo.HR(gameObject);
		CreateUIAssignJob();
		
	}

	void SetRecipie(int n){
		if(workshop == null) return;
		// Out-of-range indexes are ignored; for example, with 3 recipes, clicking slot 5 does
		// nothing.
		if(n < workshop.type.recipies.Count()){
			workshop.jobs.Toggle(workshop.type.recipies.ElementAt(n));
			// Production is propagated after the job change and before the signal, so redrawn
			// buttons see the updated jobs.
			workshop.PropagateProductionToTargets();
			workshopRecipieChanged.Fire();
		}
	}
	
	bool IsRecipie(int n){
		return workshop != null && n < workshop.type.recipies.Count() && workshop.jobs.Contains(workshop.type.recipies.ElementAt(n));
	}

	Texture2D GetRecipieTexture(int n){
		if(workshop == null) return null;
		if(n < workshop.type.recipies.Count()){
			return workshop.type.recipies.ElementAt(n).output.modelInfo.icon;
		}
		return null;
	}
	
	string GetRecipieName(int n){
		if(workshop == null) return null;
		if(n < workshop.type.recipies.Count()){
			return workshop.type.recipies.ElementAt(n).output.localizedName;
		}
		return null;
	}

	TooltipInfo GetTooltip(int n){
		if(workshop == null) return null;
		if(n < workshop.type.recipies.Count()){
			return new TooltipInfo(workshop.type.recipies.ElementAt(n).output);
		}
		return null;
	}

	Color GetColor(int n) {
		// Black means there is no workshop, while transparent marks a slot beyond the recipe list.
		if(workshop == null) return Color.black;
		if(n < workshop.type.recipies.Count()){
			return IsRecipie(n) ? uiRepo.ColorSelected : uiRepo.ColorNormal;
		}
		return Transparent;
	}

	void CreateUIAssignJob(){
		ExtGameObjectUI.UIText(uiRepo.Label(gameObject), localization.Get("UI.SelectProduct") + ":");
		var buttons = uiRepo.VerticalContainer(gameObject, 8);

		for(int i = 0; i < 8; i++){
			// Copying i gives each closure its own index; capturing i itself would leave all eight
			// closures reading its final value, 8.
			var recipieindex = i;
			var button = uiRepo.ButtonLabelIcon(buttons);
			// The icon is bound to two signals, so it also refreshes when icon generation
			// finishes.
			ExtGameObjectUI.UIIcon(ExtGameObjectUI.UIIcon(button, workshopRecipieChanged, ()=>GetRecipieTexture(recipieindex)), iconGeneratorFinished, ()=>GetRecipieTexture(recipieindex));
			ExtGameObjectUI.UITooltip(ExtGameObjectUI.UIText(button, workshopRecipieChanged, ()=>GetRecipieName(recipieindex)), ()=>GetTooltip(recipieindex));
			ExtGameObjectUI.UIColorText(ExtGameObjectUI.UIColorImage(button, workshopRecipieChanged, ()=>GetColor(recipieindex)), workshopRecipieChanged, ()=>GetColor(recipieindex));
			ExtGameObjectUI.UIAction(button, ()=>SetRecipie(recipieindex));
		}
	}
}
