/*
 * Places objects of a given type on the tile map at positions that satisfy the type's spawn rules,
 * and can grow a cluster of them around the first one. DoSpawn asks getValidPosition for a spot
 * near a requested point, falls back to an unchecked random spot if none is found, creates the
 * object, and then optionally calls SpawnCluster. getValidPosition draws candidates either by a
 * Gaussian scatter around a base point or by stepping one tile from an object already in the spawn
 * list. It filters candidates by terrain and spawn frequency, then checks the footprint through
 * isPositionValid and TileManager. The static UnityEngine.Random stream is seeded from the map
 * seed when Init is injected.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using ConcurrentCollections;
using System;
using Voxels;

[Bind(Bind.From.New,
    Bind.As.Single,
    lazy: false, scene: Bind.SceneMain | Bind.SceneMenu | Bind.SceneTest)]
public class MapSpawner
{
    [Zenject.Inject]
    private ObjectFactory objectFactory;

    [Zenject.Inject]
    private ObjectTypeRepo otr;

    [Zenject.Inject]
    private TileManager tileManager;

    [Zenject.Inject]
    private DiContainer diContainer;

    UnityEngine.Random r = new UnityEngine.Random();

    [Zenject.Inject]
    private void Init(MapInfo mapInfo)
    {
        // Reseeds the shared static generator, so every later UnityEngine.Random.Range call in
        // this class follows the map seed.
        UnityEngine.Random.InitState(mapInfo.MapSeed);
    }

    public SpawnerInfo GetNullType()
    {
        // Types without their own SpawnerInfo share this one fallback, built once on first use.
        if (_NullType == null)
        {
            // Created through the container so its injected members are filled in like any other
            // SpawnerInfo.
            _NullType = diContainer.Instantiate<SpawnerInfo>();
            _NullType.SpawnTiles = new string[0];
            _NullType.RequireWalkable = true;
        }
        return _NullType;
    }

    SpawnerInfo _NullType;

    public IEnumerable<GameObject> DoSpawn(Vector2 v, ObjectType type, Faction faction, bool alsoSpawnCluster)
    {
        List<GameObject> spawnlist = new List<GameObject>();
        // Passes a spread of 3, no cohesion, and ignorespawnfreq true: the frequency check is
        // skipped, but the tile must still be in the type's SpawnTiles. The vector's y is used as
        // the tile y, so v = (10.4, 7.6) gives base cell (10, 8).
        var gotPosition = getValidPosition(spawnlist, type, type.CI<SpawnerInfo>() ?? GetNullType(), out int cx, out int cy, Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), 3, false, true);
        if (!gotPosition)
        {
            Debug.LogWarning($"Failed: No spawn position found for {type.name}");
            // This fallback skips every validity check; the int Range excludes its upper bound,
            // giving 5 to 29.
            cx = UnityEngine.Random.Range(5, 30);
            cy = UnityEngine.Random.Range(5, 30);
        }

        GameObject go = this.CreateObjectInWorld(type, cx, cy, faction);
        // The first object goes into the list before clustering, so cohesive cluster steps have at
        // least one object to grow from.
        spawnlist.Add(go);

        if (alsoSpawnCluster) this.SpawnCluster(type, spawnlist, cx, cy, faction);
        return spawnlist;
    }

    private GameObject CreateObjectInWorld(ObjectType type, int cx, int cy, Faction faction)
    {
        // The int Range excludes 3, so the rotation is 0, 90 or 180 degrees.
        int rotY = UnityEngine.Random.Range(0, 3) * 90;
        var go = objectFactory.Create(type, cx, cy, null,0, rotY, UnityEngine.Random.Range(0, 100), faction);
        var p = go.GetComponent<PlantCC>();
        // Only objects carrying PlantCC get Grow(1000); the null-conditional skips the rest.
        p?.Grow(1000);
        return go;
    }

    private void SpawnCluster(ObjectType type, List<GameObject> spawnlist, int cx, int cy, Faction faction)
    {
        var si = type.CI<SpawnerInfo>();
        if (si != null && si.SpawnClusterSize != null)
        {
            // The realized size counts the first object already placed, so a realized 4 gives 3
            // extra attempts, and 1 or less gives none. Failed attempts are skipped, so a cluster
            // can come out smaller than the realized size.
            int size = si.SpawnClusterSize.RealizeInt() - 1;
            for (int i = 0; i < size; i++)
            {
                // Unlike DoSpawn, this leaves the frequency check on and takes spread and cohesion
                // from the type's SpawnerInfo, centred on the first object's cell.
                var gotPosition = getValidPosition(spawnlist, type, type.CI<SpawnerInfo>() ?? GetNullType(),out int nx, out int ny, cx, cy, si.SpawnClusterExtent, si.SpawnCohesive);
                if (!gotPosition)
                {
                    continue;
                }
                GameObject go = this.CreateObjectInWorld(type, nx, ny, faction);
                spawnlist.Add(go);
            }
        }
    }

    /// <summary>
    /// Makes up to 100 attempts. On failure the outs hold the last candidate tried, and DoSpawn
    /// replaces it with its fallback.
    /// </summary>
    private bool getValidPosition(List<GameObject> spawnlist, ObjectType otype, SpawnerInfo type,out int ox,out int oy, int basex, int basey, int clusterextent, bool cohesive, bool ignorespawnfreq = false)
    {
        ox = oy = 0;
        for (int tries = 0; tries < 100; tries++)
        {
            if (cohesive)
            {
                // The cohesive branch picks a random spawned object and moves one tile in a
                // cardinal direction. For example, dr = 2 adds (0, +1), and world z maps to tile
                // y.
                var go = spawnlist.RandomOrDefault();
                var dr = UnityEngine.Random.Range(0, 4);
                ox = Mathf.RoundToInt(go.transform.position.x) + new int[] { 1, -1, 0, 0 }[dr];
                oy = Mathf.RoundToInt(go.transform.position.z) + new int[] { 0, 0, 1, -1}[dr];
            }
            else
            {
                ox = r.NextGaussianInt(basex, clusterextent);
                oy = r.NextGaussianInt(basey, clusterextent);
            }
            var terrainType = tileManager.mapgenerator.GetTerrainType(ox, oy);
            // Rejects terrain whose spawn frequency for this type is below 0.0001. The modifier
            // info is passed only when the generator is a MapGenerator, and null otherwise.
            if (!ignorespawnfreq && type != null && type.CalcSpawnFrequency(terrainType, (tileManager.mapgenerator as MapGenerator)?.spawnmodifierinfo) < 0.0001)
            {
                continue;
            }

            var otypec = otype.CI<SpawnerInfo>();
            if (ignorespawnfreq) // will be spawned explicitly, since the frequency check has been ignored
            {
                if (otypec != null)
                {
                    if (!otypec.SpawnTiles.Contains(terrainType))
                    {
                        continue;
                    }
                }
            }

            // Okay, we've identified a tile type that can spawn the object
            var size = tries >= 50 ? 1 : otr.Get(otype.name).baseInfo.size;
            // For tries 0 to 49, the footprint is the type's base size. From try 50 on it is 1, so
            // only the centre tile must pass, which loosens the search late.
            var posvalidResult = isPositionValid(ox, oy, size, type);
            if (posvalidResult)
            {
                return true;
            }
        }
        return false;
    }

    public bool isPositionValid(int x, int y, int size, SpawnerInfo type)
    {
        // Uses a radius of size - 1 with yieldnull on, so off-map cells come back as null and
        // reject the spot. Size 2 checks the centre and its 4 orthogonal neighbours, because the
        // diagonals lie outside radius 1.
        foreach (Tile t in tileManager.TilesAround(x, y, size - 1, true))
        {
            if (t == null) { return false; }
            // Each rule can veto the spot; all must pass for every tile in the footprint.
            if (!type.CanSpawnOnOtherItems && !Tile.Free(t)) { return false; }
            if (!type.CanSpawnScenery(t)) { return false; }
            if (type.RequireWalkable && !t.type.Walkable) { return false; }
        }
        return true;
    }
}
