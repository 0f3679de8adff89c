/*
 * Chooses the next Task for one actor and hands it to the actor's work system. GetBestTask is a
 * coroutine that tries, in turn, generators for critical needs, an Equip task, work types the
 * actor's settings enable, generators for low needs, and finally a random idle type. The first
 * non-null result gets its tasktype, reserves resources and is set, ending the search. A generator
 * that throws is logged and skipped. Init must run first to fill workTasks and idleTasks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Actions;

public class Profession {
    [Inject] TaskTypeRepo taskTypeRepo;
    [Inject] TaskGroupRepo taskGroupRepo;
    [Inject] BehavioursNeeds behavioursNeeds;

    public TaskType[] workTasks;
    public TaskType[] idleTasks;
    private ActorCC actor;

    public Profession Init(ActorCC actor, Faction f) {
        this.actor = actor;
        // Task groups of the actor's type are ordered by group Priority, then flattened into their
        // task types in repo order.
        this.workTasks = actor.type.TaskGroups.Select(taskGroupRepo.Get).OrderBy(tg => tg.Priority).SelectMany(tg => taskTypeRepo.ByGroup(tg)).ToArray();
        this.idleTasks = taskTypeRepo.ByGroup(taskGroupRepo.Get("Idle")).ToArray();

        return this;
    }
    public System.Collections.IEnumerator GetBestTask() {
        foreach (var n in actor.needCollection.needs) {
            if(n.IsCritical) {
                foreach (TaskType tt in n.needtype.ActionsToSolve.Select(taskTypeRepo.Get)) {
                    try {
                        Task rt = tt.Generator(actor);
                        if (rt != null) {
                            rt.tasktype = tt;
                            rt.ReserveResources();
                            actor.workSystem.SetTask(rt);
                            yield break;
                        }
                    } catch (System.Exception e) {
                        Debug.LogWarning("Error creating task: " + e.Message + e + "," + e.StackTrace);
                    }
                    // Yields one frame after each failed or throwing generator, spreading the
                    // search across frames.
                    yield return null;
                }
            }
        }

        Task equip = behavioursNeeds.Equip(actor);
        if (equip != null) {
            equip.tasktype = taskTypeRepo.Get("Equip");
            equip.ReserveResources();
            actor.workSystem.SetTask(equip);
            yield break;
        }

        // Types with no group always qualify and sort as priority 1; grouped types need a work
        // priority of at least 1.
        foreach (TaskType tt in workTasks.Where(tt => tt.taskGroup == null || actor.workSystem.taskgrouppriority[tt.taskGroup] >= 1).OrderBy(tt => tt.taskGroup?.Priority ?? 1f)) {
            try {
                Task rt = tt.Generator(actor);
                if (rt != null) {
                    rt.tasktype = tt;
                    rt.ReserveResources();
                    actor.workSystem.SetTask(rt);
                    yield break;
                }
            } catch (System.Exception e) {
                Debug.LogWarning("Error creating task: " + e.Message + e + "," + e.StackTrace);
            }
            yield return null;
        }

        foreach (TaskType tt in actor.needCollection.needs.Where(n => n.IsLow).SelectMany(n => n.needtype.ActionsToSolve.Select(taskTypeRepo.Get))) {
            try {
                Task rt = tt.Generator(actor);
                if (rt != null) {
                    rt.tasktype = tt;
                    rt.ReserveResources();
                    actor.workSystem.SetTask(rt);
                    yield break;
                }
            } catch (System.Exception e) {
                Debug.LogWarning("Error creating task: " + e.Message + e + "," + e.StackTrace);
            }
            yield return null;
        }

        try {
            // In this fallback tasktype is left unset, and SetTask is called even when the
            // generator returns null.
            TaskType tt = idleTasks.RandomOrDefault();

            Task rt = tt.Generator(actor);

            rt?.ReserveResources();

            actor.workSystem.SetTask(rt);
        } catch (System.Exception e) {
            Debug.LogWarning("Error creating task: " + e.Message + e + "," + e.StackTrace);
        }
    }

}
