/*
 * Builds the tile grid from a flat array of terrain type names, one per tile, read at index
 * x*mapSize+y. It runs as a coroutine: it yields once after announcing the phase, then after each
 * even-numbered column, and reports progress on every eighth column. Overhangs are built after the
 * last tile, and only then is the grid marked finished.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[Bind(Bind.From.New, Bind.As.Single)]
public class TileFactoryFromFile : TileFactory
{
    public IEnumerator BuildTilesFromStringArray(string[] tiles)
    {
        loadingPhaseChanged.Fire(localization.Get("LoadingPhase.CreatingMap"));
        yield return null;

        tileManager.tiles = new TileManager.TileRow[mapSize];
        int i = 0;
        // The array must hold exactly mapSize squared names, e.g. 4096 for a map of 64; otherwise
        // loading throws before any tile is built.
        if (tiles.Length != mapSize * mapSize)
        {
            throw new Exception(string.Format("Invalid tile length {0} with map size {1}.", tiles.Length, mapSize));
        }
        for (int x = 0; x < mapSize; x++)
        {
            tileManager.tiles[x] = new TileManager.TileRow();
            tileManager.tiles[x].col = new Tile[mapSize];
            for (int y = 0; y < mapSize; y++)
            {
                var t = diContainer.Instantiate<Tile>();
                // A null name, an unknown type or a type without TileInfo aborts loading with an
                // exception naming which lookup failed.
                var terrain = (tiles[i++]) ?? throw new NullReferenceException("terrain");
                var type = objectTypeRepo.Get(terrain) ?? throw new NullReferenceException("type");
                var info = type.CI<TileInfo>() ?? throw new NullReferenceException("tileinfo");
                t.Init(x, y, info);
                // Tiles loaded from a file never spawn soil.
                CreateTile(t, type, false);
            }
            if (x % 8 == 0)
            {
                // Progress uses the column index, so on a map of 64 column 32 reports 50.
                loadingPhaseChanged.Fire(localization.Get("LoadingPhase.GeneratingTiles", Mathf.Round(100.0f * x / (float)mapSize)));
            }

            if (x % 2 == 0)
            {
                yield return null;
            }
        }
        overhangFactory.CreateOverhangsForTiles();
        tileGenerationFinished = true;
    }
}
