/*
 * Finds the next agricultural job for an actor and builds it as a pooled Task that pairs a Goto
 * with the work action: Mine for harvesting, Plant for planting or Till for tilling. The crop and
 * tree variants share one method each and differ only in whether farm or grove zones are searched.
 * Grove zones can be passed as FarmZoneCC because GroveZoneCC derives from it. Each search returns
 * the first match across zones in order and null when nothing qualifies, so callers must handle
 * null.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class BehavioursAgriculture
{
    [Inject]
    private DiContainer diContainer;

    [Inject]
    private ReactiveCollection<FarmZoneCC> farmZones;
    [Inject]
    private ReactiveCollection<GroveZoneCC> groveZones;

    [Inject]
    private ObjectTypeRepo objectTypeRepo;

    [Inject]
    private Actions.Mine.Pool minePool;

    [Inject]
    private Actions.Goto.Pool gotoPool;

    [Inject]
    private Actions.Plant.Pool plantPool;

    [Inject]
    private Actions.Till.Pool tillPool;

    [Inject]
    private Actions.Task.Pool taskPool;

    public Actions.Task HarvestCrop(ActorCC actor)
    {
        return Harvest(actor, farmZones);
    }

    public Actions.Task HarvestTree(ActorCC actor)
    {
        return Harvest(actor, groveZones);
    }

    /// <summary>
    /// A zone is skipped unless its plant has a parseable output, that output type exists, an
    /// output stockpile has a free tile for it and the actor can reach that tile. Only then is a
    /// plant picked.
    /// </summary>
    public Actions.Task Harvest(ActorCC actor, IEnumerable<FarmZoneCC> zonelist)
    {
        var zonewithplants = zonelist.Where(f => f.planttype != null);
        foreach (var zone in zonewithplants)
        {
            var outputname = zone.planttype.mineableInfo.minesto.ParseRecipieString().FirstOrDefault();
            if (outputname == null)
            {
                continue;
            }

            var outputtype = objectTypeRepo.Get(outputname);
            if (outputtype == null)
            {
                continue;
            }

            var freeoutput = zone.outputStockpiles.FreeTile(outputtype);
            if (freeoutput == null)
            {
                continue;
            }

            if (!actor.CanAccess(freeoutput))
            {
                continue;
            }

            var objectstoharvest = zone.ToHarvest().NotNull().Select(tile => tile.GetPlant()).AvailableElements();
            foreach (var objecttoharvest in objectstoharvest)
            {
                // Returning inside the loop takes just the first available plant. Mine also
                // receives the free stockpile tile found above.
                return taskPool.Spawn().Init(
                    gotoPool.Spawn().Init(objecttoharvest),
                    minePool.Spawn().Init(objecttoharvest, freeoutput)
                );
            }
        }

        //nothing found
        return null;
    }

    public Actions.Task PlantCrop(ActorCC actor)
    {
        return Plant(actor, farmZones);
    }

    public Actions.Task PlantTree(ActorCC actor)
    {
        return Plant(actor, groveZones);
    }

    public Actions.Task Plant(ActorCC actor, IEnumerable<FarmZoneCC> zonelist)
    {
        var zonewithplants = zonelist.Where(f => f.planttype != null);
        foreach (var zone in zonewithplants)
        {
            // Tiles are filtered for access before availability, and the first tile that passes,
            // in the first zone that has one, wins.
            foreach (var tile in zone.ToPlant().Where(actor.CanAccess).AvailableElements())
            {
                return taskPool.Spawn().Init(
                    gotoPool.Spawn().Init(tile),
                    plantPool.Spawn().Init(tile)
                );
            }
        }

        return null;
    }

    public Actions.Task Till(ActorCC actor)
    {
        foreach (var zone in farmZones)
        {
            // Unlike harvesting and planting, tilling searches farm zones only and does not
            // require a plant type.
            var tile = zone.ToTill().Where(actor.CanAccess).Where(t => t.Available()).FirstOrDefault();
            if (tile != null)
            {
                return taskPool.Spawn().Init(
                    gotoPool.Spawn().Init(tile),
                    tillPool.Spawn().Init(tile)
                );
            }
        }

        return null;
    }
}
