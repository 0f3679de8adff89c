/*
 * Runs a crop zone on fertile tiles owned by the player. GetState sorts each tile into a till,
 * plant, grow, harvest or ignore step, and ToTill, ToPlant and ToHarvest give workers the tiles at
 * each step. Setting the crop adds its harvest outputs to the output stockpiles' filters and fires
 * a crop-changed signal. FarmStatus and Warning check the crop, output stockpiles and agricultural
 * workers in a fixed order. Subclasses change tilling and plant placement through the two virtual
 * hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class FarmZoneCC : ZoneCC, IPlantTypeContainer, IWarningFlagTarget
{
    public enum TileState {TILL, PLANT, GROW, HARVEST, IGNORE}
    [Inject]
    ObjectTypeRepo objectTypeRepo;
    [Inject]
    TaskGroupRepo taskGroupRepo;
    [Inject]
    ObjectDestroyer objectDestroyer;

    [Inject]
    UniRx.ReactiveCollection<FarmZoneCC> farmZones;
    [Inject]
    DiContainer DiContainer;
    [Inject]
    Signal.FarmCropChanged farmCropChanged;

    public ObjectType planttype;

    /// <summary>
    /// Register is called from ZoneCC.Init, and Unregister from ZoneCC.Remove.
    /// </summary>
    public override void Register()
    {
        farmZones.Add(this);
    }

    public override void Unregister()
    {
        farmZones.Remove(this);
    }

    public virtual bool NeedsTilling()
    {
        return true;
    }

    public override bool TileValid(Tile t)
    {
        // A tile qualifies only if it is walkable, buildable, fertile, owned by the player faction
        // and accepts a zone.
        return 
            t.type.Walkable 
            && t.type.BuildableGround 
            && t.faction == Faction.Player 
            && t.CanPlaceZone()
            && t.type.Fertile;
    }

    public virtual bool PlantOnTile(Tile t)
    {
        return true;
    }

    public Vector3 WarningFlagPosition()
    {
        return GetCenter();
    }

    public ObjectType GetPlantType()
    {
        return planttype;
    }

    public ObjectType GetOutputType()
    {
        if (planttype == null) return null;
        if (planttype.mineableInfo == null) return null;
        if (planttype.mineableInfo.minesto == null) return null;
        // Only the first entry of the crop's harvest recipe counts as the output; a null anywhere
        // earlier in the chain yields null.
        return Util.ParseRecipieString(planttype.mineableInfo.minesto)?.Select(objectTypeRepo.Get).FirstOrDefault();
    }

    /// <summary>
    /// Checks run in growth order, so a tile reports the earliest missing step: an untilled tile is
    /// TILL, or IGNORE if it cannot be tilled, and a tilled empty tile is PLANT.
    /// </summary>
    public TileState GetState(Tile t)
    {
        if (!PlantOnTile(t)) 
            return TileState.IGNORE;
        if (NeedsTilling() && !t.IsTilled())
        {
            if (t.CanTillAndPlant()) 
                return TileState.TILL;
            
            return TileState.IGNORE;
        }

        GameObject plant = t.GetPlant();
        if (plant == null) 
            return TileState.PLANT;
        PlantCC plantcc = plant.GetComponent<PlantCC>();
        if (plantcc.IsGrown) 
            return TileState.HARVEST;

        return TileState.GROW;
    }

    public override void RemoveTile(Tile t)
    {
        // The base call runs first and may remove the whole zone if this was its last tile; the
        // farmland objects and plant on the tile are destroyed afterwards either way.
        base.RemoveTile(t);
        var farmsToDestroy = t.stuffOnTile
                .NotNull()
                .Where(s => s.Meta() != null && s.GetObjectType()?.IsFarmLand == true)
                .ToList();
        objectDestroyer.Destroy(farmsToDestroy);
        if (t.GetPlant() != null)
        {
            objectDestroyer.Destroy(t.GetPlant());
        }
    }

    void Start()
    {
        // The spawner sits on the same GameObject and is handed this zone as its warning target.
        DiContainer.InstantiateComponent<WarningFlagSpawnerCC>(gameObject).Init(this);
    }

    public string FarmStatus()
    {
        // Setup problems are checked before work, so a farm with no crop reports Paused even if
        // tiles are ready to harvest.
        if (GetPlantType() == null) { return "Farm.Status.Paused"; }
        if (outputStockpiles.NotNull().Count() == 0) { return "Farm.Status.NoOutput"; }
        if (outputStockpiles.NotNull().None(sp => sp.typeFilter.AcceptsType(GetOutputType()))) { return "Farm.Status.NoOutputForProduct"; }
        // A worker counts only if their Agriculture task group priority is 1 or higher.
        if (Faction.Player.All.Where(ac => ac.workSystem.taskgrouppriority[taskGroupRepo.Get("Agriculture")] >= 1).Count() == 0) { return "Farm.Status.NoWorkers"; }
        if (ToHarvest().Count() > 0) { return "Farm.Status.Harvest"; }
        if (ToPlant().Count() > 0) {  return "Farm.Status.Plant"; }
        if (ToTill().Count() > 0) { return "Farm.Status.Till"; }
        return "Farm.Status.Idle";
    }

    public bool Warning()
    {
        // Repeats the first four FarmStatus checks, so the flag shows exactly when the status is a
        // setup problem.
        if (GetPlantType() == null) { return true; }
        if (outputStockpiles.NotNull().Count() == 0) { return true; }
        if (outputStockpiles.NotNull().None(sp => sp.typeFilter.AcceptsType(GetOutputType()))) { return true; }
        if (Faction.Player.All.Where(ac => ac.workSystem.taskgrouppriority[taskGroupRepo.Get("Agriculture")] >= 1).Count() == 0) { return true; }
        return false;
    }

    public override void ToggleWorker(ActorCC ac)
    {
        base.ToggleWorker(ac);
        // Only a zero Agriculture priority is raised to 1; a higher priority is kept.
        if (ac.workSystem.taskgrouppriority[taskGroupRepo.Get("Agriculture")] == 0)
        {
            ac.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Agriculture"), 1);
        }
    }

    public void SetPlantType(ObjectType t)
    {
        planttype = t;
        // Filters are widened before the signal fires, so listeners already see the stockpiles
        // accepting the new output.
        PropagateProductionToTargets();
        farmCropChanged.Fire();
    }

    public void PropagateProductionToTargets()
    {
        if (planttype != null)
        {
            if (planttype.mineableInfo != null)
            {
                foreach(string ot in Util.ParseRecipieString(planttype.mineableInfo.minesto))
                {
                    foreach (StockpileZoneCC sp in outputStockpiles.NotNull())
                    {
                        // Each parsed output type is added to each output stockpile filter;
                        // nothing is removed here.
                        sp.typeFilter.AddType(objectTypeRepo.Get(ot));
                    }
                }
            }
        }
    }

    public IEnumerable<Tile> ToTill()
    {
        return tiles.Where(t => GetState(t) == TileState.TILL).Where(Tile.FreeOfItems);
    }

    public IEnumerable<Tile> ToPlant()
    {
        // With no crop set the null-conditional chain yields null, which fails the == true test,
        // so no tile is returned; otherwise the tile type's name must be in the crop's
        // comma-separated GrowsOnTile list.
        return tiles.Where(t => GetState(t) == TileState.PLANT).Where(t => planttype?.CI<PlantInfo>().GrowsOnTile.CommaSplit().Contains(t.type.name) == true).Where(Tile.FreeOfItems);
    }

    public IEnumerable<Tile> ToHarvest()
    {
        return tiles.Where(t => GetState(t) == TileState.HARVEST);
    }
}
