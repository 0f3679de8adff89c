/*
 * Base class for the tile builders. It stores each Tile in the TileManager grid, spawns its visual
 * model and can spawn an object on top of it. Subclasses fill the whole grid and set
 * tileGenerationFinished when they are done. Model instances sit at height -1 under their type's
 * parent object, which gets an ObjectMeshCombiner the first time one is missing.
 */
using System;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public abstract class TileFactory
{
    [Inject] [UsedImplicitly] protected Localization localization;
    [Inject] [UsedImplicitly] protected Signal.LoadingPhaseChanged loadingPhaseChanged;
    [Inject] [UsedImplicitly] protected TileManager tileManager;
    [Inject] [UsedImplicitly] protected MapSizeInfo mapSize;
    [Inject] [UsedImplicitly] protected ObjectTypeRepo objectTypeRepo;
    [Inject] [UsedImplicitly] protected DiContainer diContainer;
    [Inject] [UsedImplicitly] protected OverhangFactory overhangFactory;
    [Inject] [UsedImplicitly] private GameObjectManager gameObjectManager;
    [Inject] [UsedImplicitly] private VoxelModel voxelModel;
    [Inject] [UsedImplicitly] private ObjectFactory objectFactory;
    /// <summary>
    /// Subclasses set this once all tiles and overhangs exist.
    /// </summary>
    public bool tileGenerationFinished = false;

    public Tile CreateTile(Tile t, ObjectType type, bool spawnSoil)
    {
        // The row for t.x must already be allocated; the subclasses create each row before filling
        // it.
        tileManager.tiles[t.x].col[t.y] = t;
        if (!type.modelInfo.DoNotSpawn)
        {
            // Integer Random.Range excludes its upper bound, so the rotation is 0, 90 or 180
            // degrees.
            CreateTile(type, t.x, t.y, t.type.FixedRotation ? 0 : (Random.Range(0, 3) * 90));
        }
        var soilSpawn = t.type.SpawnOnTop;
        // With spawnSoil false, or a null or empty SpawnOnTop name, nothing is spawned on top.
        if (spawnSoil && soilSpawn != null && soilSpawn != string.Empty)
        {
            objectFactory.Create(objectTypeRepo.Get(soilSpawn), t.x, t.y, null, t.type.ChildHeight, 0.0f, -1, null, true);
        }
        return t;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void CreateTile(ObjectType type, float x, float y, float rot)
    {
        var go = voxelModel.Instantiate(type.modelInfo.Prefabs.RandomOrDefault().RandomOrDefault());
        SetupTile(go, type, x, y, rot);
        var parentFor = gameObjectManager.GetParentFor(type);
        if (!parentFor.HasComponent<ObjectMeshCombiner>())
        {
            diContainer.InstantiateComponent<ObjectMeshCombiner>(parentFor);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void SetupTile(GameObject go, ObjectType type, float x, float y, float rot)
    {
        // Grid y becomes world Z, and the rotation turns about the vertical axis.
        go.transform.SetPositionAndRotation(new Vector3(x, -1.0f, y), Quaternion.AngleAxis(rot, Vector3.up));
        go.SetParent(gameObjectManager.GetParentFor(type));
    }
}
