/*
 * Every five seconds on the main thread, counts the items on all stockpile tiles by ObjectType and
 * appends that snapshot to a rolling history. It records types it has not seen before and fires
 * signals so that listeners can redraw. Readers get the latest counts or the per-snapshot series
 * for one type.
 */
using UnityEngine;
using UniRx;
using System;
using Zenject;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

[Bind(Bind.From.New, Bind.As.Single, false)]
public class InventoryTracker {
	[Inject] private Signal.InventoryTrackerTypeAdded typeAdded;
	[Inject] private Signal.InventoryTrackerUpdate update;
	[Inject] private ReactiveCollection<StockpileZoneCC> stockpileZones;
	public int MaxHistoryLength = 20;
	List<Dictionary<ObjectType, int>> history = new List<Dictionary<ObjectType, int>>();
	public List<ObjectType> trackedTypes = new List<ObjectType>();

	private Dictionary<ObjectType, int> current {
		// Last() throws on an empty list, so this fails until the first Track tick has run.
		get { return history.Last(); }
	}
	internal int GetCurrentAmount(ObjectType t) {
		return current.SafeGetByKey(t);
	}

	internal IEnumerable<int> GetHistory(ObjectType t) {
		// Yields one value per stored snapshot, oldest first.
		return history.Select(h=>h.SafeGetByKey(t));
	}

	[Inject] void Init(){
		Observable.Interval(TimeSpan.FromSeconds(5))
			.SubscribeOnMainThread()
			.Subscribe(Track);
	}

	void Track(long x){
		var items = GetItemsInStockpiles();
		history.Add(items);
		foreach(var t in items.Keys){
			if(!trackedTypes.Contains(t)){
				trackedTypes.Add(t);
				// Fires once for each new type, so a single tick can fire it several times.
				typeAdded.Fire();
			}
		}
		// The snapshot is added first, so with the default of 20 the history briefly holds 21
		// entries before the oldest is dropped.
		if(history.Count() > MaxHistoryLength) history.RemoveAt(0);
		update.Fire();
	}

	Dictionary<ObjectType, int> GetItemsInStockpiles(){
		// Items with no metadata or no object type are filtered out before grouping.
		var allItemsInStockpiles = stockpileZones.SelectMany(z => z.tiles).SelectMany(t => t.itemsOnTile).NotNull().Where(i => i.Meta() != null && i.GetObjectType() != null).ToList();

		return allItemsInStockpiles
		.GroupBy(ExtGameObject.GetObjectType)
		.NotNull()
		.ToDictionary(g => g.Key, g => g.NotNull().Count());
	}
}
