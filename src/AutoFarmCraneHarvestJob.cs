/*
 * A crane job that goes straight to a grown plant's tile and mines the plant there when the crane
 * arrives. It starts in MOVETOTARGET, so AbstractCraneJob.OnFinish runs only the OnEnd step and
 * skips the pickup leg. For serialization the plant reference is turned into a string and back.
 */
using System;
using UnityEngine;
using Zenject;
using Depot;

[Serializable]
public class AutoFarmCraneHarvestJob : AbstractCraneJob
{
    private PlantCC plant;

    [Inject]
    private ObjectFactory objectFactory;

    [Inject]
    private ObjectTypeRepo objectTypeRepo;

    [Inject]
    private MiningExecutor miningExecutor;

    [SerializeField]
    private string _plant;

    public AutoFarmCraneHarvestJob(DepotCrane crane, PlantCC plant, Tile targetTile) : base(crane, targetTile)
    {
        this.plant = plant;
        this.craneState = CraneState.MOVETOTARGET;
    }

    protected override void OnEnd()
    {
        this.miningExecutor.Mine(this.plant.gameObject, null, null, this.targetTile);
    }

    public void OnBeforeSerialize()
    {
        SerializationUtil.MonoBehaviourToString(this.plant, ref this._plant);
    }

    public void OnAfterDeserialize()
    {
        SerializationUtil.StringToMonoBehaviour<PlantCC>(this._plant, ref this.plant);
    }
}
