/*
 * Runs an automatic farm whose crane moves stored goods out, plants seeds and harvests grown
 * plants. Start lets the base class build the crane and storage, then fixes three special tiles
 * from offsets rotated with the building. The base class polls CreateJob while idle, and CreateJob
 * tries an exit job first, then planting, then harvesting. The chosen plant type is saved by name
 * and looked up again in the type repository after loading.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Depot;
using UniRx;
using Zenject;

[Serializable]
public class AutoFarmCC : PickerCC<AutoFarmInfo>, IPlantTypeContainer, ISerializationCallbackReceiver, IWarningFlagTarget {
    public ObjectType plantType;
    private Tile seedTile;
    private Tile waterTile;
    private Tile exitTile;

    [Inject]
    private Signal.FarmCropChanged farmCropChanged;

    [Inject]
    private ObjectTypeRepo objectTypeRepo;

    [Inject]
    private DiContainer DiContainer;

    [SerializeField]
    private string _plantType;

    public ObjectType GetPlantType()
    {
        return this.plantType;
    }

    public bool Warning()
    {
        return this.plantType == null;
    }

    public Vector3 WarningFlagPosition()
    {
        return this.transform.position;
    }

    public override void Start()
    {
        base.Start();
        // Seed, water and exit tiles sit at local offsets (-2,0,-2), (-2,0,-1) and (-2,0,0),
        // rotated by the building's rotation, so they stay on the same side whichever way it
        // faces.
        this.seedTile = this.tileManager.Get(this.gameObject, this.transform.rotation * new Vector3(-2, 0, -2));
        this.waterTile = this.tileManager.Get(this.gameObject, this.transform.rotation * new Vector3(-2, 0, -1));
        this.exitTile = this.tileManager.Get(this.gameObject, this.transform.rotation * new Vector3(-2, 0, 0));
        this.DiContainer.InstantiateComponent<WarningFlagSpawnerCC>(this.gameObject).Init(this);
    }

    protected override AbstractCraneJob CreateJob()
    {
        // Emptying stored goods comes before planting, and planting comes before harvesting; each
        // generator returns null when it has nothing to do.
        return GenerateExitJob() ?? GeneratePlantJob() ?? GenerateHarvestJob();
    }

    public string FarmStatus()
    {
        if (GetPlantType() == null)
        {
            return "Farm.Status.Paused";
        }
        if (currentJob != null)
        {
            return "Farm.Status.Working";
        }
        return "Farm.Status.Idle";
    }

    protected override DepotCraneTransportJob GenerateExitJob()
    {
        // No exit job is made while anything lies on the exit tile, so only one item waits there
        // at a time; the loop returns on the first available stored item.
        if (this.exitTile.itemsOnTile.Count == 0)
        {
            foreach (UnityEngine.GameObject goodToTransport in storage.StoredItems().AvailableElements<UnityEngine.GameObject>())
            {
                return new DepotCraneTransportJob(this.crane, goodToTransport, this.exitTile);
            }
        }
        return null;
    }

    private AbstractCraneJob GeneratePlantJob()
    {
        // Picks the first storage tile available for the plant type that is not one of the three
        // special tiles and holds no plant yet.
        Tile tileToPlantOn = this.storage.AvailableTiles(this.plantType).FirstOrDefault(this.CanPlantOnTile);
        if (tileToPlantOn != null && this.plantType != null)
        {
            return new AutoFarmCranePlantJob(this.crane, this.seedTile, tileToPlantOn, this.plantType);
        }
        return null;
    }

    private bool CanPlantOnTile(Tile t)
    {
        return t != this.seedTile && t != this.waterTile && t != this.exitTile && t.GetPlant() == null;
    }

    private IEnumerable<PlantCC> AllPlants => this.storage.allTiles.Select(t => t.GetPlant()?.GetComponent<PlantCC>()).NotNull();

    private AbstractCraneJob GenerateHarvestJob()
    {
        IEnumerable<PlantCC> grownPlants = this.AllPlants.Where(p => p.IsGrown);
        foreach (PlantCC plant in grownPlants)
        {
            Tile tileToHarvest = this.tileManager.Get(plant);
            return new AutoFarmCraneHarvestJob(this.crane, plant, tileToHarvest);
        }
        return null;
    }

    public void SetPlantType(ObjectType p)
    {
        this.plantType = p;
        this.farmCropChanged.Fire();
    }

    public override void OnBeforeSerialize()
    {
        base.OnBeforeSerialize();
        this._plantType = this.plantType != null ? this.plantType.name : null;
    }

    public override void OnAfterDeserialize()
    {
        base.OnAfterDeserialize();
        // A null or empty name leaves plantType unset, so Warning reports true and FarmStatus
        // reports the farm as paused.
        if (this._plantType != null && this._plantType != string.Empty)
        {
            this.plantType = this.objectTypeRepo.Get(this._plantType);
        }
    }
}
