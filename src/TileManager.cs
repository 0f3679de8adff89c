/*
 * Holds the map grid as rows of column arrays, indexed tiles[x].col[y], and answers spatial
 * queries over it. Every lookup goes through Get(int, int), which returns null outside the
 * generator's valid range or for a missing row. World positions map to cells by rounding x to x
 * and z to y. The circle enumerator walks square rings outward from the centre, trimmed to a
 * radius, so first-match searches return near tiles first. The square enumerator covers an
 * object's footprint. Most queries are lazy iterators and run again each time they are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Assertions;
using Zenject;
using UnityEngine.Profiling;
using ConcurrentCollections;

[Bind(Bind.From.New,
    Bind.As.Single,
    lazy: false, scene: Bind.SceneMain | Bind.SceneMenu | Bind.SceneTest)]
public class TileManager
{
    public TileRow[] tiles;

    [Zenject.Inject]
    public AbstractMapGenerator mapgenerator;

    [Zenject.Inject]
    private MapSizeInfo mapSize;

    private void Start()
    {
        // Reseeds the shared static generator from the current millisecond (0 to 999), replacing
        // whatever seed was set before it.
        UnityEngine.Random.InitState(Mathf.RoundToInt(DateTime.Now.Millisecond));
    }

    /// <summary>
    /// Let us know if there's something wrong with the tiles :)
    /// </summary>
    internal void CheckForNull()
    {
        if (tiles != null)
        {
            for (int x = 0; x < mapSize; x++)
            {
                for (int y = 0; y < mapSize; y++)
                {
                    // Rows that were never filled are skipped silently; only missing tiles inside
                    // existing rows are logged.
                    if (tiles[x] == null)
                    {
                        continue;
                    }

                    var currentTile = this.tiles[x].col[y];

                    if (currentTile == null)
                    {
                        Debug.LogError($"Tile {x}{y} is null");
                        continue;
                    }

                    foreach (var go in currentTile.itemsOnTile)
                    {
                        if (go == null)
                        {
                            Debug.LogError($"Item on tile {x}{y} is null");
                        }
                    }

                    foreach (var go in currentTile.stuffOnTile)
                    {
                        if (go == null)
                        {
                            Debug.LogError($"Item on tile {x}{y} is null");
                        }
                    }
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IEnumerable<Tile> AllTiles()
    {
        // Flattens row by row with x outer. Null rows are skipped, but null tiles inside a row are
        // passed through.
        return tiles.NotNull().SelectMany(r => r.col);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Tile Get(GameObject a, Vector3 v)
    {
        // The offset is added before rounding, so a position x of 3.6 plus an offset of 0.5 gives
        // 4.1, which rounds to column 4.
        return this.Get(Mathf.RoundToInt(a.transform.position.x + v.x), Mathf.RoundToInt(a.transform.position.z + v.z));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Tile Get(GameObject a, float dx = 0, float dy = 0)
    {
        return this.Get(Mathf.RoundToInt(a.transform.position.x + dx), Mathf.RoundToInt(a.transform.position.z + dy));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Tile Get(Component a, float dx = 0, float dy = 0)
    {
        return this.Get(Mathf.RoundToInt(a.transform.position.x + dx), Mathf.RoundToInt(a.transform.position.z + dy));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Tile Get(Vector3 v)
    {
        return this.Get(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.z));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Tile Get(float x, float y)
    {
        return this.Get(Mathf.RoundToInt(x), Mathf.RoundToInt(y));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Tile Get(int x, int y)
    {
        // The range check runs first so out-of-range indices never reach the array. The
        // null-conditional then covers an unfilled row.
        if (!mapgenerator.PointValid(x, y))
        {
            return null;
        }
        return tiles[x]?.col[y];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Tile NearestTileWhere(GameObject gameobject, Func<Tile, bool> condition, int maxrange = 30)
    {
        // Nearest is by ring d = max(|dx|, |dy|), not exact distance. For example, (3, 3) at about
        // 4.24 is found before (4, 0) at 4.
        return TilesAround(gameobject, maxrange).Where(condition).FirstOrDefault();
    }

    [Serializable]
    public class TileRow
    {
        public Tile[] col;
    }

    public IEnumerable<Tile> TilesIn(Rect rect)
    {
        // The bounds are half-open after rounding, so a rect spanning x 0 to 3 visits columns 0, 1
        // and 2. Off-map cells are skipped.
        for (int x = Mathf.RoundToInt(rect.xMin); x < Mathf.RoundToInt(rect.xMax); x++)
        {
            for (int y = Mathf.RoundToInt(rect.yMin); y < Mathf.RoundToInt(rect.yMax); y++)
            {
                Tile t = Get(x, y);
                if (t != null) yield return t;
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public Tile NearestFreeSolidUnreservedTile(GameObject gameobject, int maxrange = 30)
    {
        return this.NearestTileWhere(gameobject, Tile.IsFreeSolidUnreservedTile, maxrange);
    }

    public Tile RandomTileAroundWhere(GameObject gameobject, Func<Tile, bool> condition, int maxrange = 10, int tries = 100)
    {
        for (int i = 0; i < tries; i++)
        {
            float dx = UnityEngine.Random.value * maxrange * 2 - maxrange;  // Uniform between -maxrange and maxrange
            float dy = UnityEngine.Random.value * maxrange * 2 - maxrange;  // Uniform between -maxrange and maxrange
            // Samples in the square's corners fall outside the disk and are rejected, but they
            // still use up one of the tries.
            if (dx * dx + dy * dy > maxrange * maxrange)
            {
                continue;
            }
            // Returns null once all tries fail; the offsets are rounded together with the object's
            // position.
            Tile t = Get(gameobject, dx, dy);
            if (t != null && condition(t))
            {
                return t;
            }
        }
        return null;
    }

    /// <summary>
    /// Lists the tiles in a circle-radius around target
    /// </summary>
    /// <param name="gameobject">Target.</param>
    /// <param name="maxrange">Maxrange.</param>
    public IEnumerable<Tile> TilesAround(GameObject gameobject, int maxrange = 10)
    {
        var t0 = Get(gameobject, 0, 0);
        if (t0 == null)
        {
            // An object standing off the map yields nothing.
            return new Tile[] { };
        }
        return this.TilesAround(t0.x, t0.y, maxrange);
    }

    /// <summary>
    /// Lists the tiles in a circle-radius around target
    /// </summary>
    /// <param name="maxrange">Maxrange.</param>
    public IEnumerable<Tile> TilesAround(int x, int y, int maxrange = 10, bool yieldnull = false)
    {
        // Compared against integer offsets, so a cell belongs to the circle exactly when dx
        // squared plus dy squared is at most maxrange squared.
        int maxrange2 = maxrange * maxrange;
        {
            Tile t = Get(x, y);
            if (t != null || yieldnull)
            {
                yield return t;
            }

            // Each ring d yields the full left and right columns first, then the top and bottom
            // rows without their corners, so every cell comes out once.
            for (int d = 1; d <= maxrange; d++)
            {
                int dx = -d;
                for (int dy = -d; dy <= d; dy++)
                {
                    // Corners beyond the radius are skipped: with maxrange 2, offset (-2, -2)
                    // gives 8 > 4.
                    if (dx * dx + dy * dy > maxrange2)
                    {
                        continue;
                    }
                    t = Get(x + dx, y + dy);
                    // With yieldnull, off-map cells are still yielded as null so callers can treat
                    // them as blocked.
                    if (t != null || yieldnull)
                    {
                        yield return t;
                    }
                }

                dx = d;
                for (int dy = -d; dy <= d; dy++)
                {
                    if (dx * dx + dy * dy > maxrange2)
                    {
                        continue;
                    }
                    t = Get(x + dx, y + dy);
                    if (t != null || yieldnull)
                    {
                        yield return t;
                    }
                }

                int dy2 = -d;
                for (dx = -d + 1; dx <= d - 1; dx++)
                {
                    if (dx * dx + dy2 * dy2 > maxrange2)
                    {
                        continue;
                    }
                    t = Get(x + dx, y + dy2);
                    if (t != null || yieldnull)
                    {
                        yield return t;
                    }
                }

                dy2 = d;
                for (dx = -d + 1; dx <= d - 1; dx++)
                {
                    if (dx * dx + dy2 * dy2 > maxrange2)
                    {
                        continue;
                    }
                    t = Get(x + dx, y + dy2);
                    if (t != null || yieldnull)
                    {
                        yield return t;
                    }
                }
            }
        }
    }

    public IEnumerable<Tile> TilesAroundSquare(GameObject gameobject, float maxrange = 10f)
    {
        var t0 = Get(gameobject, 0, 0);
        if (t0 == null)
        {
            return new Tile[] { };
        }
        return this.TilesAroundSquare(t0.x, t0.y, maxrange);
    }

    public IEnumerable<Tile> TilesAroundSquare(int x, int y, float range = 10f)
    {
        // range tiles are centred on x,y. For range 3 this gives offsets -1, 0 and 1 (three
        // tiles); for an even range such as 2, the offsets are -0.5 and 0.5, which are then
        // floored.
        range--;
        for (float dx = -range / 2; dx <= range / 2; dx++)
        {
            for (float dy = -range / 2; dy <= range / 2; dy++)
            {
                // Flooring pushes even footprints toward the negative side: range 2 covers x - 1
                // and x.
                Tile t = Get(Mathf.FloorToInt(x + dx), Mathf.FloorToInt(y + dy));
                if (t != null)
                {
                    yield return t;
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IEnumerable<Tile> GetCoveredTiles(GameObject gameObject)
    {
        return this.GetCoveredTiles(gameObject, gameObject.GetObjectType());
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public IEnumerable<Tile> GetCoveredTiles(GameObject gameObject, ObjectType type)
    {
        // An object's footprint is a square of its type's base size centred on its tile.
        return this.TilesAroundSquare(gameObject, type.baseInfo.size);
    }
}
