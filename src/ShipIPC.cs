/*
 * Info panel for the ship found through ShipCC.instance, not through the object passed in. It
 * shows the cargo load against capacity and one button per item type, with the loaded amount and
 * the amount queued for unloading. It also adds an unload-all button. Text and visibility are
 * bound to ShipCargoChanged. Initialize fires that signal and IconGeneratorFinished so that bound
 * widgets refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ShipIPC : AbstractIPC {

	[Inject] private WorldController worldController;
	[Inject] private UIRepo uiRepo;
	[Inject] private ItemTypes itemTypes;
	[Inject] private Localization localization;
	[Inject] private Signal.ShipCargoChanged shipCargoEvent;
	[Inject] private Signal.IconGeneratorFinished iconGeneratorFinished;
	public ShipCC ship;
	public CargoHold cargo;
	GameObject contunload;
	
	public override void Initialize(object o) {
		ship = ShipCC.instance;
		// cargo stays null when there is no ship, and most of the helpers below check for that.
		cargo = ship?.cargoHold;
		shipCargoEvent.Fire();
		iconGeneratorFinished.Fire();
	}

	private string CapacityUsed() {
		// With no ship, the null-conditional parts become empty strings, so the text reads just
		// the label followed by " /".
		return localization.Get("UI.CapacityUsed") + " " + cargo?.GetTotalLoad() + "/" + ship?.type.CargoCapacity;
	}
	private string CapacityUsedShort() {
		return cargo?.GetTotalLoad().ToString();
	}

	void UnloadAll(){
		ship.cargoHold.UnloadAll();
	}

	void Unload(ObjectType t){
		if(cargo is null) return;

		cargo.Unload(t);
	}

	bool AnyLoaded(ObjectType type){
		if(cargo is null) return false;

		// Shows a type's button only while some of that type is aboard.
		return cargo.Get(type).content > 0;
	}

	string Loaded(ObjectType type){
		// "?" marks that there is no cargo hold to read.
		if(cargo is null) return "?";
		var i = cargo.Get(type);
		var text = i.content.ToString();
		// For example, content 5, tounload 2 and beingunloaded 1 give the text "5" with "-3" on
		// the next line.
		var queued = i.tounload + i.beingunloaded;
		if(queued != 0){
			text += "\n-" + queued;
		}
		return text;
	}

	public override void UpdateUI(){
		ExtGameObjectUI.UIText(uiRepo.Title(gameObject), localization.Get("ObjectType.Boat"));
		AddFollowButton(gameObject);

		ExtGameObjectUI.UIText(uiRepo.Label(gameObject), shipCargoEvent, CapacityUsed);
		uiRepo.HR(gameObject);
		CargoPanel();
		uiRepo.HR(gameObject);
		LoadAndLeave();
	}
	
	void LoadAndLeave(){
		ExtGameObjectUI.UIText(uiRepo.Label(gameObject), localization.Get("UI.LoadLeave"));

		var loadInfoGroup = uiRepo.IconGridContainer(gameObject, 1);
		var unloadAll = uiRepo.ButtonIcon(loadInfoGroup);
		ExtGameObjectUI.UIIcon(unloadAll, "Unload");
		ExtGameObjectUI.UIAction(unloadAll, UnloadAll);
		ExtGameObjectUI.UIText(unloadAll, shipCargoEvent, CapacityUsedShort);
		ExtGameObjectUI.UITooltip(unloadAll, "UI.UnloadAll");
		ExtGameObjectUI.UIActive(unloadAll, true);
	}

	void CargoPanel(){
		ExtGameObjectUI.UIText(uiRepo.Label(gameObject), localization.Get("UI.StoredCargo"));
		contunload = uiRepo.IconGridContainer(gameObject, 3);
		foreach(var type in itemTypes){
			var containerGroup = uiRepo.ButtonObjectType(contunload, type);
			// Each foreach iteration has its own type variable, so every closure unloads, checks
			// and labels its own type.
			ExtGameObjectUI.UIAction(containerGroup, ()=>Unload(type));
			ExtGameObjectUI.UIActive(containerGroup, shipCargoEvent, ()=>AnyLoaded(type));
			ExtGameObjectUI.UIText(containerGroup, shipCargoEvent, ()=>Loaded(type));
		}
		uiRepo.DescriptionLine(gameObject, localization.Get("UI.StoredCargo.Help"));
	}
}
