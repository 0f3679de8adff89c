/*
 * Saves each zone's name, type, tiles and output stockpiles, plus the stockpile filter and
 * zeppelin station links or the plant type depending on the kind of zone, and recreates the zones
 * from these. Output stockpiles and station links are handed to
 * DelayedDeserializationBehaviour.Schedule instead of being set at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;


[System.Serializable]
public class SerializedZones
{
	[Inject] TileManager tileManager;
	[Inject] ZoneManager zoneManager;
	[Inject] ObjectTypeRepo objectTypeRepo;

	public List<ZoneItem> zoneitems = new List<ZoneItem>();

	public SerializedZones Serialize()
	{
		this.Inject();
		foreach (var z in zoneManager.AllZones())
		{
			var name = z.transform.name;
			var znitem = new ZoneItem
			{
				name = name,
				type = z.type.name,
				tiles = z.tiles.Select(t => (Vector3) t).ToList(),
				outputstockpiles = JsonUtility.ToJson(z.outputStockpiles),
				typefilter = JsonUtility.ToJson((z as StockpileZoneCC)?.typeFilter),
				planttype = (z as FarmZoneCC)?.planttype?.name
			};
			var szone = z as StockpileZoneCC;
			if (szone != null)
			{
				SerializationUtil.MonoBehaviourListToString(szone.outputZeppelinStations, ref znitem.outputzeppelins);
			}

			zoneitems.Add(znitem);
		}

		return this;
	}


	public IEnumerator Deserialize()
	{
		this.Inject();
		foreach (var zi in zoneitems)
		{
			var zc = zoneManager.CreateNewZone(zi.name, zi.type);
			// Saved tile positions are looked up by x and z only; the y value is not used.
			var tiles = zi.tiles.Select(t => tileManager.Get(t.x, t.z)).ToList();
			foreach (var tile in tiles)
			{
				// A tile listed twice is logged but is still passed to AddTiles.
				if (zc.tiles.Contains(tile))
				{
					Debug.LogError("Duplicate tile " + tile);
				}

				zc.AddTiles(new Tile[] {tile}, false);
			}

			zc.requireUpdate = true;

			DelayedDeserializationBehaviour.Schedule(() => { zc.outputStockpiles = JsonUtility.FromJson<StockpileCollection>(zi.outputstockpiles); });
			var szone = zc as StockpileZoneCC;

			if (szone != null)
			{
				DeserializeStockpile(zi, szone);
			}

			var fzone = zc as FarmZoneCC;

			if (fzone != null)
			{
				fzone.planttype = objectTypeRepo.Get(zi.planttype);
			}
		}

		yield return null;
	}

	/// <summary>
	/// The type filter is set at once, while zeppelin stations are resolved from their names only
	/// when the scheduled action runs.
	/// </summary>
	static void DeserializeStockpile(ZoneItem zi, StockpileZoneCC zc)
	{
		zc.typeFilter = JsonUtility.FromJson<ObjectTypeFilter>(zi.typefilter);
		Debug.Log("zi. = " + zi.outputzeppelins);
		DelayedDeserializationBehaviour.Schedule(() =>
		{
			SerializationUtil.StringToMonoBehaviourList(zi.outputzeppelins, ref zc.outputZeppelinStations);
		});
	}
}

/// <summary>
/// One saved zone: stockpiles and the type filter are nested JSON strings, and zeppelin stations
/// are stored as object names.
/// </summary>
[System.Serializable]
public class ZoneItem
{
	public string name;
	public string type;
	public List<Vector3> tiles;
	public string outputstockpiles;
	public string typefilter;
	public string planttype;
	public List<string> outputzeppelins;
}
