/*
 * A two-leg crane job that creates a plant of the chosen type at the seed tile, carries it to a
 * free farm tile and drops it there.
 */
using UnityEngine;
using Zenject;
using System;
using Depot;

[Serializable]
public class AutoFarmCranePlantJob : AbstractCraneJob
{
    private ObjectType plantType;
    private Tile seedTile;
    private UnityEngine.GameObject plant;

    [Inject]
    private ObjectFactory objectFactory;

    [Inject]
    private ObjectTypeRepo objectTypeRepo;

    [SerializeField]
    private string _plantType;

    public AutoFarmCranePlantJob(DepotCrane crane, Tile seedTile, Tile targetTile, ObjectType plantType) : base(crane, targetTile)
    {
        this.plantType = plantType;
        this.seedTile = seedTile;
    }

    internal override Vector3 GetTarget()
    {
        // During the pickup leg the crane heads for the seed tile and afterwards for the planting
        // tile; a Tile converts implicitly to a position here.
        if (this.craneState == CraneState.MOVETOPICKUP)
        {
            return this.seedTile;
        }
        return this.targetTile;
    }

    protected override void OnBegin()
    {
        // The plant is created only when the crane reaches the seed tile, so no plant object
        // exists while the crane is still on its way there.
        this.plant = this.objectFactory.Create(this.plantType, this.seedTile);
        this.crane.Load(this.plant);
    }

    protected override void OnEnd()
    {
        this.crane.DropOff(this.targetTile);
    }

    public void OnBeforeSerialize()
    {
        this._plantType = this.plantType != null ? this.plantType.name : null;
    }

    public void OnAfterDeserialize()
    {
        if (this._plantType != null && this._plantType != string.Empty)
        {
            this.plantType = this.objectTypeRepo.Get(this._plantType);
        }
    }
}
