/*
 * Builds hauling tasks for an actor from the current world state: logistics job segments,
 * stockpiles, loading jobs, conveyor belts and the ship's cargo hold. Each public method returns a
 * pooled Task as an ordered chain of actions, or null when no work fits. Most chains are go to the
 * item, pick it up, go to the destination, then drop or load. Load and Unload share TileNearShip
 * to choose where the actor stands by the ship.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

using Actions;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class BehavioursLogistics
{
	[Inject] private TileManager tileManager;
	[Inject] private ZoneManager zoneManager;
	[Inject] private ObjectTypeRepo objectTypeRepo;
	[Inject] private TagRepo tagRepo;
	[Inject] private DiContainer diContainer;
	[Inject] private ReactiveCollection<ConveyorBeltCC> conveyorBeltCCs;
	[Inject] private ReactiveCollection<StockpileZoneCC> stockpileZones;
	[Inject] private ReactiveCollection<LoadingJobCC> loadingJobs;
	[Inject] private LogisticsSystem logisticsSystem;
	[Inject] private LogisticsJobManager logisticsJobManager;
	[Inject] private Mine.Pool minePool;
	[Inject] private Goto.Pool gotoPool;
	[Inject] private Pickup.Pool pickupPool;
	[Inject] private Drop.Pool dropPool;
	[Inject] private Load.Pool loadPool;
	[Inject] private Unload.Pool unloadPool;
	[Inject] private Task.Pool taskPool;

	public Task Clean(ActorCC actor)
	{
		return null;
	}

	internal bool NotOnConveyorBelt(GameObject arg)
	{
		// True when nothing on the object's tile has a ConveyorBeltCC component.
		return tileManager.Get(arg).stuffOnTile.None(ExtGameObject.HasComponent<ConveyorBeltCC>);
	}

	public Task LogisticsSystem(ActorCC actor)
	{
		// Only segments with a stockpile at one end are taken, and only if the actor can reach
		// both the job's item and the target tile. The first such segment wins.
		LogisticsJobSegment logisticsJobSegment = (from s in logisticsJobManager.RequestAvailableSegment()
			where s.to is StockpileZoneCC || s.@from is StockpileZoneCC
			where actor.CanAccess(s.job.item) && actor.CanAccess(s.targettile)
			select s).FirstOrDefault();
		if (logisticsJobSegment != null)
		{
			logisticsJobSegment.job.Free(logisticsJobSegment.job.item, logisticsJobSegment.targettile);
			// The segment is flagged as reserved before the carry task is handed back.
			logisticsJobSegment.reserved = true;
			return taskPool.Spawn().Init(gotoPool.Spawn().Init(logisticsJobSegment.job.item), pickupPool.Spawn().Init(logisticsJobSegment.job.item), gotoPool.Spawn().Init(logisticsJobSegment.targettile), dropPool.Spawn().Init(logisticsJobSegment.targettile, logisticsJobSegment.job.item, null, true));
		}
		return null;
	}

	/// <summary>
	/// Carries the nearest storable item to a free tile of the first stockpile that can take it.
	/// </summary>
	public Task Stockpile(ActorCC actor)
	{
		foreach (StockpileZoneCC sp in stockpileZones.NotNull())
		{
			// Stockpiles are tried in collection order, and their items nearest first by squared
			// distance. If the nearest item has no accessible free tile for its type, the next
			// nearest is tried.
			foreach (GameObject item in ItemsThatCanBeStoredInStockpile(actor, sp).OrderBy(i => actor.gameObject.Dist2(i)))
			{
				Tile tile = sp.GetFreeTiles(item.GetObjectType()).Where(actor.CanAccess).FirstOrDefault();
				if (tile != null)
				{
					return taskPool.Spawn().Init(gotoPool.Spawn().Init(item), pickupPool.Spawn().Init(item), gotoPool.Spawn().Init(tile), dropPool.Spawn().Init(tile, item));
				}
			}
		}
		return null;
	}

	public IEnumerable<GameObject> ItemsThatCanBeStoredInStockpile(ActorCC actor, StockpileZoneCC sp)
	{
		// The query is lazy, so these checks run again each time it is enumerated. An item must be
		// available, reachable, not already stored, wanted by this stockpile, and still fit in it.
		return from item in tagRepo.Items
			where item != null && item.Available() && actor.CanAccess(item) && zoneManager.NotStored(item)
			where sp.WantsToHave(item) && sp.CanTakeMoreOf(item.GetObjectType())
			select item;
	}

	/// <summary>
	/// Carries the nearest item marked for loading to the ship and loads it, like Unload backwards.
	/// </summary>
	public Task Load(ActorCC actor)
	{
		ShipCC instance = ShipCC.instance;
		if (instance == null)
		{
			return null;
		}
		// Picks the loading-job object nearest to the actor.
		GameObject item = (from j in loadingJobs.NotNull()
			where j.gameObject.Available() && actor.CanAccess(j.gameObject)
			orderby actor.gameObject.Dist2(j.gameObject)
			select j.gameObject).FirstOrDefault();
		if (item == null)
		{
			return null;
		}
		// When no tile by the ship is found, the method returns null even though an item exists.
		Tile tile = TileNearShip(actor, instance);
		if (tile == null)
		{
			return null;
		}
		return taskPool.Spawn().Init(gotoPool.Spawn().Init(item), pickupPool.Spawn().Init(item), gotoPool.Spawn().Init(tile, true, 1f, false), loadPool.Spawn().Init(instance, item));
	}

	/// <summary>
	/// Carries the nearest item that is not on a belt onto the first free belt of a line.
	/// </summary>
	public Task LoadOntoBelt(ActorCC actor)
	{
		// Only the head of a belt line counts as loadable, meaning a belt with no previous belt,
		// and only while it carries nothing.
		ConveyorBeltCC belt = conveyorBeltCCs.NotNull().Where(CanBeLoadedOn).Where(b => actor.CanAccess(b)).FirstOrDefault();
		if (belt == null)
		{
			return null;
		}
		// Items are ordered by their distance to the chosen belt, not to the actor.
		GameObject item = (from i in tagRepo.Items
			where i != null && i.Available() && actor.CanAccess(i) && NotOnConveyorBelt(i)
			orderby belt.gameObject.Dist2(i)
			select i).FirstOrDefault();
		if (item == null)
		{
			return null;
		}
		// DropOntoBelt is created through the container instead of a pool.
		return taskPool.Spawn().Init(gotoPool.Spawn().Init(item), pickupPool.Spawn().Init(item), gotoPool.Spawn().Init(belt.tile), diContainer.Instantiate<DropOntoBelt>().Init(belt, item));
	}

	public bool CanBeLoadedOn(ConveyorBeltCC b)
	{
		if (b.previousBelt == null)
		{
			return b.objectOnBelt == null;
		}
		return false;
	}

	public Task Unload(ActorCC actor)
	{
		ShipCC instance = ShipCC.instance;
		if (instance == null)
		{
			return null;
		}
		CargoHold cargoHold = instance.cargoHold;
		if (cargoHold != null)
		{
			// The task has no pickup step. The actor walks to the ship and the unload action takes
			// the item's object type. The first marked item for which a tile is found decides the
			// task.
			foreach (ItemStorage item in cargoHold.ItemsMarkedForUnload())
			{
				Tile tile = TileNearShip(actor, instance);
				if (!(tile == null))
				{
					return taskPool.Spawn().Init(gotoPool.Spawn().Init(tile, true, 1f, false), unloadPool.Spawn().Init(instance, objectTypeRepo.Get(item.type)));
				}
			}
		}
		return null;
	}

	private Tile TileNearShip(ActorCC actor, ShipCC ship)
	{
		bool tileValid(Tile t)
		{
			if (actor.CanAccess(t))
			{
				return Tile.IsWalkable(t);
			}
			return false;
		}
		// An accessible walkable tile within 30 is preferred. Failing that, any walkable tile is
		// accepted, even one the actor cannot access.
		Tile tile = tileManager.NearestTileWhere(ship.gameObject, tileValid, 30);
		if (tile == null)
		{
			tile = tileManager.NearestTileWhere(ship.gameObject, Tile.IsWalkable, 30);
		}
		return tile;
	}
}
