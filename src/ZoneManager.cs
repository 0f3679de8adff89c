/*
 * Tracks zones in two ways: as children of one container GameObject, and through injected reactive
 * collections of farm, grove and stockpile controllers. Zones are created by type or by name, or
 * made by extending an existing zone. They can be found by name and are all removed on a
 * clear-world request. The manager also decides whether an item is stored, using a stockpile
 * filter or depot coverage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using System.Collections;

// Keeps track of zone objects in game
[Bind(Bind.From.New, Bind.As.Single)]
public class ZoneManager {
	public static ZoneManager Instance;
	private GameObject zoneContainer;

	[Inject]
	private TileManager tileManager = null;

	[Inject]
	private DiContainer diContainer;

	[Inject]
	private ReactiveCollection<DepotStorageCC> depotStorageCollection;

	[Inject]
	private ReactiveCollection<FarmZoneCC> farmZones;

	[Inject]
	private ReactiveCollection<GroveZoneCC> groveZones;

	[Inject]
	private ReactiveCollection<StockpileZoneCC> stockpileZones;

	[Inject]
	private ZoneManager(Signal.ClearWorldRequest clearWorld) {
		// Instance refers to the most recently constructed manager. Clear runs on every
		// clear-world request.
		Instance = this;
		zoneContainer = new GameObject("Zone Container");
		clearWorld.AsObservable.Subscribe(_ => Clear());
	}

	// Returns: All zone objects
	public IEnumerable<ZoneCC> AllZones() {
		// A child without a ZoneCC yields null; GetZoneName filters these with NotNull.
		for (var i = 0; i < zoneContainer.transform.childCount; i++)
			yield return zoneContainer.transform.GetChild(i).GetComponent<ZoneCC>();
	}

	// If a selection of tiles contains exactly one zoneObject, expand it.
	// If not, create a new one.
	public T CreateOrExpandZone<T>(IEnumerable<Tile> tiles) where T : ZoneCC {
		// Uses the first tile zone that is already a T, or else creates a new one. For example,
		// tiles whose zones are null and a farm expand that farm. All tiles are then added to it.
		return (tiles.Select(t => t.zone)
                     .FirstOrDefault(t => t is T) ?? CreateNewZone<T>())
                     .AddTiles(tiles) as T;
	}

	public T Create<T>(params Tile[] tiles) where T : ZoneCC {
		return CreateOrExpandZone<T>(tiles);
	}

	private string GetZoneName(string basename) {
		// Counts up from 1 until the name is unused. With FarmZoneController1 and
		// FarmZoneController2 present, this returns FarmZoneController3.
		var i = 1;
		var zones = AllZones().NotNull().ToList();
		while (zones.Any(z => z.name != null && z.name == basename + i)) i++;

		return basename + i;
	}

	// Create a new zone controller of the requested zone type
    // and attach it to the zone container.
	public ZoneCC CreateNewZone<T>() where T : ZoneCC {
		ZoneInfo currInfo = null;
		// Only these three types are mapped to a name and fence resource, so T must be one of
		// them.
		if (typeof(T) == typeof(FarmZoneCC))
			currInfo = new ZoneInfo("FarmZoneController", "misc/FenceFarm");
		else if (typeof(T) == typeof(GroveZoneCC))
			currInfo = new ZoneInfo("GroveZoneController", "misc/Fence");
		else if (typeof(T) == typeof(StockpileZoneCC))
			currInfo = new ZoneInfo("StockpileZoneController", "misc/FenceSP");

		var go = new GameObject();
		go.SetParent(zoneContainer);
		go.name = GetZoneName(currInfo.name);
		// The component is created through the container so its injected fields are filled before
		// Init.
		var zoneObject = diContainer.InstantiateComponent<T>(go);
		zoneObject.Init(currInfo);
		return zoneObject;
	}

    // Create a new zone controller with a name and type.
    public ZoneCC CreateNewZone(string name, string type) {
		ZoneInfo currInfo = null;
		if (type == "FarmZoneController")
			currInfo = new ZoneInfo("FarmZoneController", "misc/FenceFarm");
		else if (type == "GroveZoneController")
			currInfo = new ZoneInfo("GroveZoneController", "misc/Fence");
		else if (type == "StockpileZoneController")
			currInfo = new ZoneInfo("StockpileZoneController", "misc/FenceSP");

		var go = new GameObject();
		go.SetParent(zoneContainer);
		// The given name is used as is. The type must be one of the three controller names.
		go.name = name;
		ZoneCC zoneObject = null;
		if (type == "FarmZoneController")
			zoneObject = diContainer.InstantiateComponent<FarmZoneCC>(go);
		else if (type == "GroveZoneController")
			zoneObject = diContainer.InstantiateComponent<GroveZoneCC>(go);
		else if (type == "StockpileZoneController")
			zoneObject = diContainer.InstantiateComponent<StockpileZoneCC>(go);

		zoneObject.Init(currInfo);
		return zoneObject;
	}

	public T GetByName<T>(string r) where T : MonoBehaviour {
		// Searches farm, then stockpile, then grove zones. A match that does not cast to T yields
		// null, and the search continues.
		var farmZone = farmZones.NotNull().FirstOrDefault(x => x.name == r) as T;
		if (farmZone != null) { return farmZone; }

		var stockpileZone = stockpileZones.NotNull().FirstOrDefault(x => x.name == r) as T;
		if (stockpileZone != null) { return stockpileZone; }

		return groveZones.NotNull().FirstOrDefault(x => x.name == r) as T;
	}

	public ZoneCC GetByNameNonGeneric(string r) {
		ZoneCC farmZone = farmZones.FirstOrDefault(x => x != null && x.name == r);
		if (farmZone != null) {
			return farmZone;
		}

		ZoneCC stockpileZone = stockpileZones.FirstOrDefault(x => x != null && x.name == r);
		if (stockpileZone != null) {
			return stockpileZone;
		}

		ZoneCC groveZone = groveZones.FirstOrDefault(x => x != null && x.name == r);
		return groveZone;
	}

    //
    // Returns true if the specified chunk is not in any stockpile/depot storage
    //
    public bool NotStored(GameObject item) {
        return !Stored(item);
    }

	// Returns true if an item is stored in a stockpile/depot storage
	public bool Stored(GameObject go) {
		// A stockpile on the item's tile decides alone; depots are not checked after it.
		var currentTile = tileManager.Get(go);
		
		if (currentTile.zone as StockpileZoneCC != null) {
			return (currentTile.zone as StockpileZoneCC).typeFilter.AcceptsItem(go);
		}

		// Otherwise the item counts as stored if any depot covers its tile.
		var depot = depotStorageCollection.Where(
			d => tileManager.GetCoveredTiles(d.gameObject).Contains(currentTile)
		).FirstOrDefault();
		if (depot != null) {
			return true;
		}

		return false;
	}

	internal void CheckForNull() {
		foreach (var x in farmZones) {
			if (x == null) Debug.LogError("Null entry in ZoneManager.farmZones");
		}

		foreach (var x in stockpileZones) {
			if (x == null) Debug.LogError("Null entry in ZoneManager.stockpileZones");
		}

		foreach (var x in groveZones) {
			if (x == null) Debug.LogError("Null entry in ZoneManager.groveZones");
		}
	}

	private void Clear() {
        // Iterates over a ToList snapshot, so Remove cannot disturb the enumeration.
        foreach (var z in farmZones.ToList()) {
			z.Remove();
        }

        foreach (var z in stockpileZones.ToList()) {
			z.Remove();
		}

        foreach (var z in groveZones.ToList()) {
			z.Remove();
		}
    }

	/// <summary>
	/// ret is assigned only for the three zone types. SingleOrDefault throws if two zones share the
	/// name.
	/// </summary>
	public void StringToZone<T>(string stringrep, ref T ret) where T : ZoneCC {
		if (typeof(T) == typeof(FarmZoneCC)) {
			ret = farmZones.SingleOrDefault(z => z.name == stringrep) as T;
		}
		if (typeof(T) == typeof(StockpileZoneCC)) {
			ret = stockpileZones.SingleOrDefault(z => z.name == stringrep) as T;
		}
		if (typeof(T) == typeof(GroveZoneCC)) {
			ret = groveZones.SingleOrDefault(z => z.name == stringrep) as T;
		}
	}
}
