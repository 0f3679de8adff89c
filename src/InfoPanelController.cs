/*
 * Picks and shows the info panel that matches the current selection. There is one panel per panel
 * type, instantiated from the InfoBasePanel prefab, created either up front by the Initialize
 * coroutine or lazily on first use, and stored by type for reuse. On SelectionChanged, OnSelect
 * runs the component checks, and each match goes through GetAndActivatePanel, which shows the
 * panel and hands it the selected component. OnSelect then sets the panel's followed object and
 * hides the previous panel. Panels are hidden by zero scale and a disabled raycaster rather than
 * by deactivation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Signal;

[Bind(Bind.From.ComponentInHierarchy)]
public class InfoPanelController : MonoBehaviour
{
	GameObject currentPanel;

	[Inject] private MouseController mouseController;
	[Inject] private DiContainer diContainer;
	[Inject] private InfoPanelNewSelection infoPanelNewSelection;
	[Inject] private SelectionChanged selectionChanged;

	public static string[] Selectables = "ActorController,EnemySpawnerController,ConstructionController,RallyController,ClaimController,MineableController,item,building,Mineable,CargoHolderController".CommaSplit();

	/// <summary>
	/// Keyed by panel type, so a single FarmIPC panel serves both AutoFarmCC and FarmZoneCC
	/// selections.
	/// </summary>
	Dictionary<Type, GameObject> storedPanels = new Dictionary<Type, GameObject>();

	void Start()
	{
		selectionChanged.Listen(OnSelect);
	}

	public void ClearSelection()
	{
		SetVisible(currentPanel, false);
	}

	bool CheckCreate<TComp, TPanel>(GameObject go) where TComp : MonoBehaviour where TPanel : AbstractIPC
	{
		var s = go.GetComponent<TComp>();
		// Unity's bool conversion treats a destroyed component as missing, just like null.
		if (s)
		{
			GetAndActivatePanel<TPanel>(s);
			return true;
		}
		return false;
	}

	TPanel GetAndActivatePanel<TPanel>(object initobject = null, bool childrenControlHeight = true)
	where TPanel : AbstractIPC
	{
		// Creates on demand any panel the coroutine hasn't reached yet or never creates, such as
		// ClaimIPC, RallyIPC, ZeppelinStationIPC, EnemyIPC and NeutralIPC.
		if (!storedPanels.ContainsKey(typeof(TPanel))) CreateNewPanel<TPanel>();
		currentPanel = storedPanels[typeof(TPanel)];
		SetVisible(currentPanel, true);
		var ipc = currentPanel.GetComponent<TPanel>();
		ipc.Initialize(initobject);
		// The controller's own size is copied from the shown panel so the container fits it.
		gameObject.GetComponent<RectTransform>().sizeDelta = currentPanel.GetComponent<RectTransform>().sizeDelta;
		return ipc;
	}

	[Inject]
	public IEnumerator Initialize()
	{
		CreateNewPanel<DepotExitIPC>(); // Have to yield return now, otherwise all the storedPanels will load at the same time, and be a big memory spike
		yield return null;
		CreateNewPanel<HarbourIPC>();
		yield return null;
		CreateNewPanel<FarmIPC>();
		yield return null;
		CreateNewPanel<GenericIPC>();
		yield return null;
		CreateNewPanel<HouseIPC>();
		yield return null;
		CreateNewPanel<InserterIPC>();
		yield return null;
		CreateNewPanel<RecruitingIPC>();
		yield return null;
		CreateNewPanel<SettlerIPC>();
		yield return null;
		CreateNewPanel<ShipIPC>();
		yield return null;
		CreateNewPanel<StockpileIPC>();
		yield return null;
		CreateNewPanel<TrainIPC>();
		yield return null;
		CreateNewPanel<TrainFactoryIPC>();
		yield return null;
		CreateNewPanel<WorkshopIPC>();
		yield return null;
	}

	void CreateNewPanel<TPanel>() where TPanel : AbstractIPC
	{
		var panel = Instantiate(Resources.Load<GameObject>("ui/InfoBasePanel"), gameObject.transform);
		panel.name = typeof(TPanel).Name;
		panel.AddComponent<UnityEngine.UI.GraphicRaycaster>();
		// Zenject injects the new component's fields, so its repos and signals are set before
		// UpdateUI builds widgets. UpdateUI runs only here, once per panel, against the null
		// target given by Initialize(null), which is why the panel accessors tolerate null.
		TPanel updater = diContainer.InstantiateComponent<TPanel>(panel);
		storedPanels.Add(typeof(TPanel), panel);
		updater.Initialize(null);
		updater.UpdateUI();
		SetVisible(panel, false);
	}

	void SetVisible(AbstractIPC ipc, bool v)
	{
		SetVisible(ipc?.gameObject, v);
	}
	void SetVisible(GameObject go, bool v)
	{
		if (go == null) return;
		// The panel stays active at zero scale, and disabling the raycaster keeps its invisible
		// buttons from receiving clicks.
		go.GetComponent<UnityEngine.UI.GraphicRaycaster>().SetEnabled(v);
		if (v)
			go.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
		else
			go.GetComponent<RectTransform>().localScale = new Vector3(0,0,0);
	}

	public void OnSelect(GameObject go, IEnumerable<Tile> tiles, IEnumerable<ActorCC> actors)
	{
		if (go == null)
		{
			SetVisible(currentPanel, false);
			currentPanel = null;
		}
		else
		{
			// The previous panel is hidden only when a different panel took over; reselecting the
			// same type just reinitializes the same panel.
			var lastPanel = currentPanel;
			ActivateMatchingInfoPanel(go);
			if (currentPanel != null)
			{
				ForceRefreshOfUpdaters(go);
			}
			if (lastPanel != null && lastPanel != currentPanel)
			{
				SetVisible(lastPanel, false);
			}
		}
	}

	void ActivateMatchingInfoPanel(GameObject go)
	{
		bool s = false;
		// |= is used instead of || so every check runs; an object with several matching components
		// activates each in turn, and the last match ends up as currentPanel.
		s |= CheckCreate<AutoFarmCC,    			FarmIPC>(go);
		s |= CheckCreate<ClaimCC,       			ClaimIPC>(go);
		s |= CheckCreate<ExitHopperCC,				DepotExitIPC>(go);
		s |= CheckCreate<FarmZoneCC,    			FarmIPC>(go);
		s |= CheckCreate<HarbourCC,     			HarbourIPC>(go);
		s |= CheckCreate<HouseCC,       			HouseIPC>(go);
		s |= CheckCreate<InserterCC,     			InserterIPC>(go);
		s |= CheckCreate<LocomotiveCC,  			TrainIPC>(go);
		s |= CheckCreate<ManualWorkshopCC,			WorkshopIPC>(go);
		s |= CheckCreate<RecruitingCC,  			RecruitingIPC>(go);
		s |= CheckCreate<RallyCC,       			RallyIPC>(go);
		s |= CheckCreate<ShipCC,        			ShipIPC>(go);
		s |= CheckCreate<StockpileZoneCC,			StockpileIPC>(go);
		s |= CheckCreate<TrainFactoryCC,			TrainFactoryIPC>(go);
		s |= CheckCreate<ZeppelinStationCC,			ZeppelinStationIPC>(go);

		// Actor panels are considered only when nothing above matched, with faction choosing among
		// three; objects without ActorCC fall back to GenericIPC, which receives the GameObject
		// itself rather than a component.
		if (!s)
		{
			ActorCC actor = go.GetComponent<ActorCC>();
			if (actor)
			{
				if (actor.faction == Faction.Player)
				CheckCreate<ActorCC,SettlerIPC>(go);
				else
				if (actor.faction == Faction.Enemy)
				CheckCreate<ActorCC,EnemyIPC>(go);
				else
				CheckCreate<ActorCC,NeutralIPC>(go);
					
			}
			else
			{
				GetAndActivatePanel<GenericIPC>(go);
			}
		}
		
		// Fired after Initialize so that panels bound to this signal re-read their text for the
		// new target.
		infoPanelNewSelection.Fire();
	}

	void ForceRefreshOfUpdaters(GameObject go)
	{
		// Runs after Initialize, so it replaces any objectToFollow a panel set there.
		currentPanel.GetComponent<AbstractIPC>().objectToFollow = go;
	}
}
