/*
 * Saves the map description as JSON and the tile types as a flat array of names, and rebuilds the
 * tiles from that array on load. OnAfterDeserialize copies the saved description into map as soon
 * as the JSON is read. Deserialize then builds the tiles and updates the nav mesh.
 */
using System.Collections;
using UnityEngine;
using Zenject;

[System.Serializable]
public class SerializedMap : ISerializationCallbackReceiver
{
	public string _mapInfo;


	public string[] _tiles;

	[Inject] MapSizeInfo mapSize;
	[Inject] TileManager tileManager;
	[Inject] TileFactoryFromMapGeneration tileFactoryMG;
	[Inject] TileFactoryFromFile tileFactoryFile;
	[Inject] Localization localization;
	[Inject] public MapInfo map;
	[Inject] TagRepo tagRepo;
	[Inject] ObjectDestroyer objectDestroyer;
	[Inject] LocalNavMeshBuilder navMeshBuilder;
	[Inject] Signal.ClearWorldRequest clearWorld;
	[Inject] Signal.LoadingPhaseChanged loadingPhaseChanged;
	[InjectOptional] LoadingScreenController loadingScreenController;


	public SerializedMap Serialize()
	{
		this.Inject();
		_mapInfo = JsonUtility.ToJson(map);

		// Tiles are stored row by row: with a map size of 4, the tile at i=1, j=2 goes to index
		// 1*4+2 = 6.
		_tiles = new string[(int)mapSize * (int)mapSize];
		int index = 0;
		for (int i = 0; i < (int)mapSize; i++)
		{
			for (int j = 0; j < (int)mapSize; j++)
			{
				_tiles[index++] = tileManager.tiles[i].col[j].type.name;
			}
		}

		return this;
	}

	public void OnBeforeSerialize() { }

	public void OnAfterDeserialize()
	{
		var m = JsonUtility.FromJson<MapInfo>(_mapInfo);
		map.CopyFrom(m);
	}

	public IEnumerator Deserialize()
	{
		this.Inject();

		// Saves without a tile array regenerate the map without objects; the save restores those.
		if (_tiles == null)
		{
			Debug.LogWarning("Legacy deserialization");
			yield return tileFactoryMG.BuildMap(spawnObjects: false, spawnSoil: false);
		}
		else
		{
			Debug.Log("Deserialisation from tile array.");
			yield return tileFactoryFile.BuildTilesFromStringArray(_tiles);
		}


		// The nav mesh is updated after the tiles are built, in both branches.
		navMeshBuilder.UpdateNavMesh();


	}
}
