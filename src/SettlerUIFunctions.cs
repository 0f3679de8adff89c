/*
 * Holds the shared logic behind the settler buttons: whether an actor may do a task group or
 * workshop, toggling its priority, and the tooltip, level text and colour for each. Task-group
 * rights come from the TaskGroups names of the actor's type. Every workshop requires the Crafting
 * group. The toggles write 0 or 1 into the work system's priority tables and fire the matching
 * priority signal, which the row buttons are bound to.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null)]
public class SettlerUIFunctions
{
    [Inject] private UIRepo uiRepo;
    [Inject] private Localization localization;
    [Inject] private TaskGroupRepo taskGroupRepo;
    [Inject] private Signal.TaskPriorityChanged settlerTaskPriorityChanged;
    [Inject] private Signal.WorkshopPriorityChanged settlerWorkshopPriorityChanged;
    [Inject] private InputUtil inputUtil;


    public bool ActorCanPerformTaskGroup(ActorCC actor, TaskGroupInfo tg)
    {
        return actor?.type?.TaskGroups?.Contains(tg.name) == true;
    }

    /// <summary>
    /// With control held, every player settler able to do the group gets priority 1, so this path
    /// only switches groups on. Otherwise a single capable actor flips with (old+1)%2, turning 0
    /// into 1 and 1 into 0. The signal fires in both cases, even when the actor cannot do the
    /// group.
    /// </summary>
    public void TaskGroupToggle(ActorCC actor, TaskGroupInfo tg)
    {
        if (inputUtil.control())
        {
            foreach (var settler in Faction.Player.All)
                if (ActorCanPerformTaskGroup(settler, tg))
                    settler.workSystem.taskgrouppriority.AddReplace(tg, 1);
        }
        else if (ActorCanPerformTaskGroup(actor, tg))
        {
            var aws = actor.workSystem;
            var old = aws.taskgrouppriority[tg];
            var val = (old + 1) % 2;
            aws.taskgrouppriority.AddReplace(tg, val);

            // Turning off the group of the actor's current task also resets its work system.
            if (val == 0 && aws.currentTask != null && aws.currentTask.taskGroup == tg)
            {
                actor.ResetWorkSystem();
            }
        }

        settlerTaskPriorityChanged.Fire();
    }

    /// <summary>
    /// Returns null when the actor cannot do the group. Otherwise it lists the description, rounded
    /// base level, tool modifier, state text and rounded total.
    /// </summary>
    public TooltipInfo TaskGroupTooltip(ActorCC actor, TaskGroupInfo tg)
    {
        if (!ActorCanPerformTaskGroup(actor, tg)) return null;
        return new TooltipInfo(tg.LocalizedName, new[]
        {
            tg.LocalizedDesc,
            // ReSharper disable once Unity.InefficientPropertyAccess
            $"#person {localization.Get("UI.TaskGroupLevelBase")}: {Mathf.Round(actor?.workSystem.GetTaskGroupLevelBase(tg) ?? 0)}",
            $"#wrench {localization.Get("UI.TaskGroupLevelToolModifier")}: {actor?.workSystem.GetTaskGroupLevelToolModifier(tg) ?? 0}",
            actor.stateCollection.ToString(),
            $"#stats {localization.Get("UI.TaskGroupTotal")}: {Mathf.RoundToInt(actor?.workSystem.GetTaskGroupLevel(tg) ?? 0)}"
        });
    }

    public bool TaskGroupActive(ActorCC actor, TaskGroupInfo tg)
    {
        return (actor?.workSystem.taskgrouppriority[tg] ?? 0) >= 1;
    }

    /// <summary>
    /// The base level is floored, and the tool modifier is rounded and appended only when it is
    /// non-zero: base 3.7 with modifier 1.4 gives "3+1", and with modifier 0 just "3".
    /// </summary>
    public string TaskGroupLevel(ActorCC actor, TaskGroupInfo tg)
    {
        if (!ActorCanPerformTaskGroup(actor, tg)) return string.Empty;

        var res = Mathf.FloorToInt(actor.workSystem.GetTaskGroupLevelBase(tg)).ToString();
        if (actor.workSystem.GetTaskGroupLevelToolModifier(tg) != 0)
            res += "+" + Mathf.RoundToInt(actor.workSystem.GetTaskGroupLevelToolModifier(tg));
        return res;
    }

    public bool TaskGroupPossible(ActorCC actor, TaskGroupInfo tg)
    {
        return ActorCanPerformTaskGroup(actor, tg);
    }

    public Color TaskGroupColor(ActorCC actor, TaskGroupInfo tg)
    {
        if (!ActorCanPerformTaskGroup(actor, tg)) return uiRepo.colorImpossible;
        if ((actor?.workSystem.taskgrouppriority[tg] ?? 0) >= 1)
            return uiRepo.ColorSelected;
        return uiRepo.ColorNormal;
    }


    public bool TypeCanCraft(ActorCC actor)
    {
        return actor?.type?.TaskGroups?.Contains("Crafting") == true;
    }

    public TooltipInfo WorkshopTooltip(ActorCC actor, ObjectType wt)
    {
        if (!TypeCanCraft(actor)) return null;
        return new TooltipInfo(wt.localizedName, new[]
        {
            wt.localizedDesc,
            // ReSharper disable once Unity.InefficientPropertyAccess
            $"#person {localization.Get("UI.TaskGroupLevelBase")}: {Mathf.RoundToInt(actor?.workSystem.GetWorkshopLevelBase(wt) ?? 0f)}",
            $"#wrench {localization.Get("UI.TaskGroupLevelToolModifier")}: {actor?.workSystem.GetWorkshopLevelToolModifier(wt) ?? 0f}",
            actor?.stateCollection.ToString(),
            $"#stats {localization.Get("UI.TaskGroupTotal")}: {Mathf.RoundToInt(actor?.workSystem.GetWorkshopLevel(wt) ?? 0f)}"
        });
    }

    /// <summary>
    /// Mirrors TaskGroupToggle but keys priorities by workshop name and only requires crafting. The
    /// single-actor path returns before firing the signal when the actor cannot craft, and it
    /// resets nothing.
    /// </summary>
    public void WorkshopToggle(ActorCC actor, ObjectType tg)
    {
        if (inputUtil.control())
        {
            foreach (var settler in Faction.Player.All)
            {
                if (!TypeCanCraft(settler))
                    continue;
                settler.workSystem.workshoppriority.AddReplace(tg.name, 1);
            }

            settlerWorkshopPriorityChanged.Fire();
        }
        else
        {
            if (!TypeCanCraft(actor)) return;
            var aws = actor.workSystem;
            var old = aws.workshoppriority[tg.name];
            var val = (old + 1) % 2;
            actor.workSystem.workshoppriority.AddReplace(tg.name, val);

            settlerWorkshopPriorityChanged.Fire();
        }
    }

    public bool WorkshopActive(ActorCC actor, ObjectType wt)
    {
        return (actor?.workSystem.workshoppriority[wt.name] ?? 0) >= 1;
    }

    /// <summary>
    /// Unlike TaskGroupLevel, the base is rounded rather than floored, so base 3.7 with modifier
    /// 1.4 reads "4+1".
    /// </summary>
    public string WorkshopLevel(ActorCC actor, ObjectType wt)
    {
        if (!TypeCanCraft(actor)) return string.Empty;

        var res = Mathf.RoundToInt(actor.workSystem.GetWorkshopLevelBase(wt)).ToString();
        if (actor.workSystem.GetWorkshopLevelToolModifier(wt) != 0)
            res += "+" + Mathf.RoundToInt(actor.workSystem.GetWorkshopLevelToolModifier(wt));
        return res;
    }

    /// <summary>
    /// Gives the workshop type of the first Produce action in the actor's task, or null when there
    /// is no task or no such action.
    /// </summary>
    private ObjectType GetCurrentWorkshop(ActorCC actor)
    {
        if (actor.workSystem.task == null) return null;
        var act = actor.workSystem.task.actions.FirstOrDefault(a => a is Actions.Produce) as Actions.Produce;
        if (act == null) return null;
        var wt = ExtGameObject.GetObjectType(act.workshop);
        return wt;
    }

    public Color WorkshopColor(ActorCC actor, ObjectType tg)
    {
        if (!TypeCanCraft(actor)) return uiRepo.colorImpossible;
        if ((actor?.workSystem.workshoppriority[tg.name] ?? 0) >= 1)
            return uiRepo.ColorSelected;
        return uiRepo.ColorNormal;
    }

    public bool WorkshopPossible(ActorCC actor, ObjectType tg)
    {
        return TypeCanCraft(actor);
    }

    /// <summary>
    /// Green when the need is missing or fulfilled, yellow when it is low but not critical, and red
    /// in every other state, critical included.
    /// </summary>
    public Color NeedColor(ActorCC actor, NeedType nt)
    {
        var need = actor?.needCollection.Get(nt.name);
        if (need == null || need.IsFulfilled)
            return new Color(.5f, .8f, .5f);
        if (need.IsLow && !need.IsCritical)
            return new Color(.7f, .7f, .5f);
        return new Color(.8f, .5f, .5f);
    }

    public TooltipInfo NeedTooltip(ActorCC selectedActor, NeedType nt)
    {
        return new TooltipInfo(nt.localizedName, new[] { nt.localizedDesc, selectedActor.stateCollection.ToString() });
    }

    /// <summary>
    /// Gives "Idle" with no current task; a task without a group gives just "Doing: ".
    /// </summary>
    public string DoingString(ActorCC selectedActor)
    {
        if (selectedActor == null) return string.Empty;
        return selectedActor.workSystem.currentTask == null
            ? "Idle"
            : "Doing: " + selectedActor.workSystem.currentTask.taskGroup?.LocalizedName;
    }
}
