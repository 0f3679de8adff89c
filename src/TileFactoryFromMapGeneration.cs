/*
 * Builds the map from a seeded generator. It seeds the generator with the map seed, creates every
 * tile from the generator's terrain type, builds overhangs and marks generation finished, and can
 * then let the generator place objects. With yield false, the nested enumerators are drained in
 * place. Everything after BuildMap's first yield then runs within a single MoveNext.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

[Bind(Bind.From.New, Bind.As.Single)]
public class TileFactoryFromMapGeneration : TileFactory
{
    [Inject] [UsedImplicitly] private AbstractMapGenerator mapGenerator;
    [Inject] [UsedImplicitly] private MapInfo mapInfo;

    public IEnumerator BuildMap(bool spawnObjects, bool spawnSoil, bool yield = true)
    {
        loadingPhaseChanged.Fire(localization.Get("LoadingPhase.CreatingMap"));
        yield return null;
        // Seeding must come before CreateTiles, which asks the generator for each cell's terrain.
        mapGenerator.Initialize(mapInfo.MapSeed);
        Debug.Log("mapInfo.MapSeed = " + mapInfo.MapSeed);

        if (yield)
        {
            // When this runs under StartCoroutine, Unity steps through the nested enumerator
            // before BuildMap continues.
            yield return CreateTiles(spawnSoil);
        }
        else
        {
            // MoveNext is called until the enumerator ends, so its yields pause nothing.
            var en = CreateTiles(spawnSoil);
            while (en.MoveNext()) ;
        }

        // Overhangs and the finished flag come after every tile exists and before objects are
        // generated.
        overhangFactory.CreateOverhangsForTiles();
        tileGenerationFinished = true;

        if (spawnObjects)
        {
            if (yield)
            {
                yield return mapGenerator.GenerateObjects();
            }
            else
            {
                var en = mapGenerator.GenerateObjects();
                while (en.MoveNext()) ;
            }
        }
    }

    public IEnumerator CreateTiles(bool spawnSoil)
    {
        tileManager.tiles = new TileManager.TileRow[mapSize];
        for (int x = 0; x < mapSize; x++)
        {
            tileManager.tiles[x] = new TileManager.TileRow();
            tileManager.tiles[x].col = new Tile[mapSize];
            for (int y = 0; y < mapSize; y++)
            {
                var t = diContainer.Instantiate<Tile>();
                var terrain = mapGenerator.GetTerrainType(x, y);
                var type = objectTypeRepo.Get(terrain);
                var info = type.CI<TileInfo>();
                t.Init(x, y, info);
                CreateTile(t, type, spawnSoil);
            }

            if (x % 8 == 0)
                loadingPhaseChanged.Fire(localization.Get("LoadingPhase.GeneratingTiles", Mathf.Round(100 * (float)x / (float)mapSize)));

            if (x % 2 == 0)
            {
                yield return null;
            }
        }
    }
}
