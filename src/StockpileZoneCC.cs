/*
 * Turns a zone of player-owned, walkable, buildable tiles into a stockpile in the logistics
 * network. The items lying on its tiles are its supply, it offers free tiles for items its type
 * filter accepts, and downstream stockpiles and zeppelin stations are its targets. It registers
 * itself in the shared stockpile collection and draws arrows to the zeppelin stations, workshops,
 * farms and groves linked to it. Item additions and removals both fire the same inventory-changed
 * signal.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UniRx;
using Zenject;
using System.Runtime.CompilerServices;

public class StockpileZoneCC : ZoneCC, ILogisticsClient
{
	[Inject] private ReactiveCollection<FarmZoneCC> farmZones;
	[Inject] private ReactiveCollection<GroveZoneCC> groveZones;
	[Inject] private ReactiveCollection<StockpileZoneCC> stockpileZones;
	[Inject] private ReactiveCollection<ManualWorkshopCC> manualWorkshops;
	[Inject] private Signal.StockpileInventoryChanged stockpileInventoryChanged;

	[Inject]public ObjectTypeFilter typeFilter;
	public List<ZeppelinStationCC> outputZeppelinStations = new List<ZeppelinStationCC>();

	public override void Register () {
		stockpileZones.Add (this);
	}

	public override void Unregister () {
		stockpileZones.Remove (this);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool _TileValid(Tile t) {
		return t.type.Walkable && t.type.BuildableGround && t.faction == Faction.Player && t.CanPlaceStockpileZone();
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public override bool TileValid (Tile t) {
		return _TileValid(t);
	}

	public IEnumerable<ILogisticsClient> GetLogisticsTargets() {
		return Enumerable.Concat<ILogisticsClient>(outputStockpiles, outputZeppelinStations);
	}

	public IEnumerable<GameObject> ProvidedItems() {
		return tiles.SelectMany(t => t.stuffOnTile).NotNull();
	}


	public Tile AvailableTileForLogisticsSystem() {
		// Returns the first tile that is free of items and passes the Available check, or null
		// when there is none.
		return tiles.Where(Tile.FreeOfItems).Where(ExtGameObject.Available).FirstOrDefault();
	}

	public IEnumerable<Tile> GetFreeTiles(ObjectType type){
		// The filter check ignores the tile, so a rejected type yields no tiles at all; otherwise
		// every available tile that can take one more of the type is returned.
		return tiles.Where(ExtGameObject.Available).
			Where(t=>typeFilter.AcceptsType(type)).
			Where(t => t.CanTakeOneMoreOf(type));
	}

	public bool WantsToHave(GameObject item){
		return typeFilter.AcceptsItem(item);
	}


	public bool WantsToHaveAnything() {
		// An empty filter means the zone asks for nothing.
		return typeFilter.acceptedtypes.Count > 0;
	}

	public int GetStoredAmount (ObjectType ot) {
		// Each matching game object counts once, whatever tile it lies on.
		return tiles.SelectMany(t => t.stuffOnTile).NotNull().Count(t => t?.GetObjectType() == ot);
	}


	internal bool CanTakeMoreOf (ObjectType output) {
		return GetFreeTiles(output).Count() > 0;
	}

	public override void OnCreateArrows (ArrowManager am) {
		base.OnCreateArrows (am);
		CreateArrowsToZeppelinStations(am);
		CreateArrowsToWorkshops(am);
		CreateArrowsToFarms(am);
		CreateArrowsToGroves(am);
	}

	private void CreateArrowsToGroves (ArrowManager am) {
		// Groves and farms draw arrows from their centre into this zone when they list it as an
		// output; workshops draw from this zone to themselves when they take it as input.
		foreach (var ws in groveZones.Where(ws=> ws.outputStockpiles.NotNull().Contains(this))){
			am.CreateArrow(ws.transform, ws.GetCenter(), GetCenter(), am.cStockpileConnection);
		}
	}

	private void CreateArrowsToFarms (ArrowManager am) {
		foreach (var ws in farmZones.Where(ws=> ws.outputStockpiles.NotNull().Contains(this))){
			am.CreateArrow(ws.transform, ws.GetCenter(), GetCenter(), am.cStockpileConnection);
		}
	}

	private void CreateArrowsToWorkshops (ArrowManager am) {
		foreach (var ws in manualWorkshops.Where(ws => ws.inputStockpiles.Contains(this))){
			am.CreateArrow(ws.transform, GetCenter(), ws.transform.position, am.cStockpileConnection);
		}
	}

	private void CreateArrowsToZeppelinStations(ArrowManager am) {
		foreach (var ob in outputZeppelinStations.NotNull()){
			am.CreateArrow(ob.transform, GetCenter(), ob.transform.position + Vector3.up * .5f, ArrowColor(am));
		}
	}

	internal void ProcessItemRemoved (GameObject go) {
		stockpileInventoryChanged.Fire();
	}

	internal void ProcessItemAdded (GameObject go) {
		stockpileInventoryChanged.Fire();
	}

	public override Color ArrowColor (ArrowManager am) {
		return am.cLogisticsConnection;
	}


}
