/*
 * Builds Tasks for construction, deconstruction, mining and workshop production by choosing the
 * nearest job an actor may take and expanding it into pooled actions in run order. Each generator
 * returns the first job it can fully plan, or null when none qualifies. TaskTypeRepo registers
 * these methods as generators, and Task.Execute later runs the actions front to back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UnityEngine;
using UniRx;
using Actions;

[Bind(Bind.From.New, Bind.As.Single, scene: Bind.SceneAll)]
public class BehavioursProduction {
    [Inject] ObjectTypeRepo objectTypeRepo;
    [Inject] TileManager tileManager;
    [Inject] RecipieUtil recipieUtil;
    [Inject] DiContainer diContainer;
    [Inject] ReactiveCollection<ConstructionJobCC> constructionControllers;
    [Inject] ReactiveCollection<DeconstructCC> deconstructionControllers;
    [Inject] ReactiveCollection<ManualWorkshopCC> manualWorkshops;
    [Inject] ReactiveCollection<MiningJobCC> miningJobs;
    [Inject] Actions.Mine.Pool minePool;
    [Inject] Actions.Goto.Pool gotoPool;
    [Inject] Actions.Pickup.Pool pickupPool;
    [Inject] Actions.Drop.Pool dropPool;
    [Inject] Actions.Construct.Pool constructPool;
    [Inject] Actions.Deconstruct.Pool deconstructPool;
    [Inject] Actions.Produce.Pool producePool;
    [Inject] Actions.Task.Pool taskPool;

    public Task Construct(ActorCC actor) {
        // Sites are tried nearest first. A site the actor cannot access is kept only if its recipe
        // allows building outside territory, and that same flag lets FetchIngredients ignore
        // access.
        foreach (var task in constructionControllers.NotNull().AvailableElements().Where(cc => actor.CanAccess(cc) || cc?.gameObject?.Meta()?.type?.recipeInfo?.CanBuildOutsideTerritory == true).OrderByDistanceTo(actor)) {
            bool canBuildOutsideTerritory = task?.gameObject?.Meta()?.type?.recipeInfo?.CanBuildOutsideTerritory == true;
            task.ingredients = recipieUtil.FetchIngredients(recipieUtil.BuiltFrom(task.type), actor, ignoreAccess: canBuildOutsideTerritory);
            // A null ingredient list means the recipe cannot be gathered now, so the next site is
            // tried.
            if(task.ingredients == null) continue;
            var tasks = new List<ConstructionJobCC>();
            tasks.Add(task);
            // With MultiBuild N above 1, up to N-1 other accessible sites of the same type share
            // this ingredient list. For example, MultiBuild 3 adds at most two sites, all built
            // from one delivery.
            if(task.type.MultiBuild > 1) {
                var otherTasks = constructionControllers.AvailableElements().Where(actor.CanAccess).Where(e => e != task).Where(e => e.type == task.type);
                foreach (var t in otherTasks.Take(task.type.MultiBuild-1)) {
                    t.ingredients = task.ingredients;
                    tasks.Add(t);
                }
            }
            // One free tile within 10 of the site per ingredient, excluding the site's own tile;
            // if fewer are found, the next site is tried.
            var freespaces = tileManager.TilesAround(task.gameObject, 10).Where(tile => tile != tileManager.Get(task.gameObject) && tile.Available() && Tile.Free(tile)).Take(task.ingredients.Count).ToList();
            if(freespaces.Count < task.ingredients.Count) continue;
            int i = 0;
            // Each ingredient gets go, pick up, go to free tile i, drop there. Then each site gets
            // go and construct. Ingredients and free tiles pair by the index i.
            var t1 = taskPool.Spawn().Init();
            foreach (var ingredient in task.ingredients) {
                t1.actions.Add(gotoPool.Spawn().Init(ingredient));
                t1.actions.Add(pickupPool.Spawn().Init(ingredient));
                t1.actions.Add(gotoPool.Spawn().Init(freespaces[i]));
                t1.actions.Add(dropPool.Spawn().Init(freespaces[i], ingredient));
                i++;
            }
            foreach (var t2 in tasks) {
                t1.actions.Add(gotoPool.Spawn().Init(tileManager.Get(t2)));
                t1.actions.Add(constructPool.Spawn().Init(t2));
            }
            return t1;
        }
        return null;
    }
    public Task Deconstruct(ActorCC actor) {
        foreach (var cc in deconstructionControllers.AvailableElements().Where(actor.CanAccess).OrderByDistanceTo(actor)) {
            // Returning inside the loop means only the nearest accessible deconstruction job is
            // used.
            return taskPool.Spawn().Init(
                gotoPool.Spawn().Init(cc.gameObject),
                deconstructPool.Spawn().Init(cc)
            );
        }
        return null;
    }
    public Task Mine(ActorCC actor) {
        foreach (MiningJobCC cc in miningJobs.AvailableElements().Where(actor.CanAccess).OrderByDistanceTo(actor)) {
            Vector3 pos = cc.gameObject.transform.position;
            // The target is moved 0.25 units from the job toward the actor. For example, with the
            // actor 4 units east, the goal is 0.25 east of the job.
            pos += (actor.gameObject.transform.position - pos).normalized * 0.25f;
            return taskPool.Spawn().Init(
                gotoPool.Spawn().Init(pos, null, true, 0.375f),
                minePool.Spawn().Init(cc)
            );
        }
        return null;
    }
    public Task Produce(ActorCC actor) {
        // Workshops must be enabled, accessible, and have a priority of at least 1 for their type
        // in the actor's work settings; they are tried nearest first.
        foreach(ManualWorkshopCC workshop in manualWorkshops.AvailableElements().Where(w => w.enabled).Where(actor.CanAccess).Where(w => actor.workSystem.workshoppriority[w.type.name] >= 1).OrderByDistanceTo(actor)) {
            // Active jobs are tried in random order. The first one with a free output tile and
            // gatherable inputs becomes the task.
            foreach (Recipe job in workshop.ActiveJobs().ToList().Shuffle()) {
                var outputplace = workshop.outputStockpiles.FreeTile(job.output);
                if(outputplace == null) continue;
                var recipiecontrollers = recipieUtil.FetchIngredients(job.inputs, actor, workshop.inputStockpiles);
                if(recipiecontrollers == null) continue;
                return CreateProductionTask(workshop, job, outputplace, recipiecontrollers); 
            }
        }
        return null;
    }
    Task CreateProductionTask(ManualWorkshopCC workshop, Recipe job, Tile outputplace, List<GameObject> ingredients) {
        Task task = taskPool.Spawn().Init();

        int i = 0;
        // One input spot per ingredient, so GetSpots must yield at least as many spots as there
        // are ingredients for freeInputSpots[i] to exist.
        Vector3[] freeInputSpots = workshop.GetSpots(workshop.type.inputSpots).Take(ingredients.Count).ToArray();
        foreach (var ingredient in ingredients) {
            task.actions.Add(gotoPool.Spawn().Init(ingredient));
            task.actions.Add(pickupPool.Spawn().Init(ingredient));
            task.actions.Add(gotoPool.Spawn().Init(freeInputSpots[i]));
            task.actions.Add(dropPool.Spawn().Init(tileManager.Get(freeInputSpots[i]), ingredient, freeInputSpots[i]));
            i++;
        }

        // starting machine
        task.actions.Add(gotoPool.Spawn().Init(workshop.GetInteractionSpotGlobal(0), workshop.GetInteractionRotationGlobal(0), true, 0.125f, true));
        // Produce receives the same ingredient list and output tile that were chosen in Produce.
        task.actions.Add(producePool.Spawn().Init(workshop, job, ingredients, outputplace));

        return task;
    }
    /// <summary>
    /// Returns null on every call, so the Power task type never yields a task.
    /// </summary>
    public Task Power(ActorCC actor) {
        return null;
    }
}
