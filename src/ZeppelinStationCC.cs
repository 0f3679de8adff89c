/*
 * Defines the zeppelin station building, a logistics client that offers items lying within a
 * 3-tile square around it and links to chosen target stations and stockpiles. Targets are removed
 * when a station leaves the injected collection or a zone is removed, and arrows show the links.
 * WantsToHave and WantsToHaveAnything both return false, so a station offers items but never asks
 * for any.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Zenject;

public class ZeppelinStationInfo : BuildingInfo
{
	public override System.Type InstantiationType => typeof(ZeppelinStationCC);
}

public class ZeppelinStationCC : BuildingCC<ZeppelinStationInfo>, IArrowCreator, ILogisticsClient, ISerializationCallbackReceiver
{
	[SerializeField] private List<string> _targetStations;
	[SerializeField] private List<string> _targetStockpiles;

	public List<ZeppelinStationCC>    targetStations    = new List<ZeppelinStationCC>();
	public List<StockpileZoneCC> targetStockpiles = new List<StockpileZoneCC>();


	[Inject]
	void Init(UniRx.ReactiveCollection<ZeppelinStationCC> zeppelinStations, Signal.ZoneRemoved zoneRemoved)
	{
		// Subscriptions are made at injection time, so targets stay pruned for the station's
		// lifetime.
		zeppelinStations.ObserveRemove().Subscribe(e => {targetStations.SafeRemove(e.Value); });
		// The cast yields null for zones that are not stockpiles.
		zoneRemoved.AsObservable.Subscribe(e => {targetStockpiles.SafeRemove(e as StockpileZoneCC); });
	}

	public Tile AvailableTileForLogisticsSystem()
	{
		// The first tile in the 3-tile square that is free of items and available becomes the drop
		// spot.
		return tileManager.TilesAroundSquare(gameObject, 3).Where(Tile.FreeOfItems).Where(ExtGameObject.Available).FirstOrDefault();
	}

	public IEnumerable<ILogisticsClient> GetLogisticsTargets()
	{
		// Lists stations first, then stockpiles.
		return targetStations.Concat<ILogisticsClient>(targetStockpiles);
	}

	public void OnCreateArrows(ArrowManager am)
	{
		CreateArrowsToStations(am);
		CreateArrowsToStockpiles(am);
	}
	private void CreateArrowsToStockpiles(ArrowManager am)
	{
		foreach (StockpileZoneCC target in targetStockpiles.NotNull())
		{
			am.CreateArrow(gameObject.transform, transform.position + Vector3.up * 0.5f, target.GetCenter(false), am.cLogisticsConnection);
		}
	}
	private void CreateArrowsToStations(ArrowManager am)
	{
		foreach (ZeppelinStationCC target in targetStations.NotNull())
		{
			am.CreateArrow(gameObject.transform, transform.position + Vector3.up * 0.5f, target.transform.position + Vector3.up * 0.5f, am.cLogisticsConnection);
		}
	}

	public IEnumerable<GameObject> ProvidedItems()
	{
		// Unity's overloaded == makes a destroyed component compare equal to null, so a destroyed
		// station offers no items.
		if (this == null || gameObject == null) return new GameObject[0];
		return tileManager.TilesAroundSquare(gameObject, 3).NotNull().SelectMany(tile => tile.itemsOnTile).NotNull().AvailableElements<GameObject>();
	}

	public bool WantsToHave(GameObject go)
	{
		return false;
	}

	public bool WantsToHaveAnything()
	{
		return false;
	}

	public void OnBeforeSerialize()
	{
		ReflectionSerializer.Serialize(this);
	}

	public void OnAfterDeserialize()
	{
		ReflectionSerializer.Deserialize(this);
	}
}
