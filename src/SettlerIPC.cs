/*
 * Builds the info panel for one selected settler: a name title, need levels, the equipped tool,
 * task-group and manual-workshop toggles, and colour-zone assignment buttons. The currently shown
 * actor lives in the static selectedActor, and every widget lambda reads it again when its signal
 * fires. Most getters pass it, together with the task group, workshop or need, to
 * SettlerUIFunctions, so the panel itself holds almost no logic. Initialize sets the actor and
 * fires the icon, priority, tool and colour signals, so that widgets built by UpdateUI redraw for
 * the new settler. Need widgets also refresh on the every-second tick.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class SettlerIPC : AbstractIPC {
    [Inject] private ObjectTypeRepo objectTypeRepo;
    [Inject] private SettlerUIFunctions settlerUIFunctions;
    [Inject] private Localization localization;
    [Inject] private TaskGroupRepo taskGroupRepo;
    [Inject] private NeedRepo needRepo;
    [Inject] private UIRepo uiRepo;
    [Inject] private Signal.SelectionChanged selectionChanged;
    [Inject] private Signal.TaskPriorityChanged settlerTaskPriority;
    [Inject] private Signal.WorkshopPriorityChanged settlerWorkshopPriority;
    [Inject] private Signal.ToolChanged settlerEquippedTool;
    [Inject] private Signal.IconGeneratorFinished iconGeneratorFinished;
    [Inject] private Signal.EverySecond everySecond;
    [Inject] private Signal.InfoPanelNewSelection infoPanelNewSelection;
    [Inject] private Signal.SettlerColorAssignmentChanged assignmentChanged;

    /// <summary>
    /// Static and shared across panel instances; all bound lambdas dereference it lazily, so
    /// changing it and firing a signal repoints the existing widgets.
    /// </summary>
    public static ActorCC selectedActor;

    public override void Initialize(object o) {
        // A direct cast: a non-ActorCC argument throws, while null is tolerated by the
        // null-conditional getters.
        selectedActor = (ActorCC) o;

        iconGeneratorFinished.Fire();
        settlerTaskPriority.Fire();
        settlerWorkshopPriority.Fire();
        settlerEquippedTool.Fire();
        assignmentChanged.Fire();
    }

    /// <summary>
    /// Each task-group and workshop method forwards selectedActor and the item to
    /// SettlerUIFunctions, so the rules for active, possible, level, tooltip, toggle and colour
    /// live there.
    /// </summary>
    bool TaskGroupActive(TaskGroupInfo tg) {
        return settlerUIFunctions.TaskGroupActive(selectedActor, tg);
    }

    string TaskGroupLevel(TaskGroupInfo tg) {
        return settlerUIFunctions.TaskGroupLevel(selectedActor, tg);
    }

    TooltipInfo TaskGroupTooltip(TaskGroupInfo tg) {
        return settlerUIFunctions.TaskGroupTooltip(selectedActor, tg);
    }

    void TaskGroupToggle(TaskGroupInfo tg) {
        settlerUIFunctions.TaskGroupToggle(selectedActor, tg);
    }

    bool TaskGroupPossible(TaskGroupInfo tg) {
        return settlerUIFunctions.TaskGroupPossible(selectedActor, tg);
    }

    bool WorkshopActive(ObjectType tg) {
        return settlerUIFunctions.WorkshopActive(selectedActor, tg);
    }

    bool WorkshopPossible(ObjectType tg) {
        return settlerUIFunctions.WorkshopPossible(selectedActor, tg);
    }

    string WorkshopLevel(ObjectType tg) {
        return settlerUIFunctions.WorkshopLevel(selectedActor, tg);
    }

    TooltipInfo WorkshopTooltip(ObjectType tg) {
        return settlerUIFunctions.WorkshopTooltip(selectedActor, tg);
    }

    void WorkshopToggle(ObjectType tg) {
        settlerUIFunctions.WorkshopToggle(selectedActor, tg);
    }

    Color WorkshopColor(ObjectType tg) {
        return settlerUIFunctions.WorkshopColor(selectedActor, tg);
    }

    string SettlerName() {
        return selectedActor != null && selectedActor.Meta() != null ? selectedActor.Meta().givenname : string.Empty;
    }

    /// <summary>
    /// Falls back to 100 when there is no actor or no need entry of that name, so a missing need
    /// reads as fully satisfied; 73.6 is shown as "74".
    /// </summary>
    string NeedFulfillment(NeedType nt) {
        return Mathf.RoundToInt(selectedActor?.needCollection.Get(nt.name)
             ?.fulfillment ?? 100f)
            .ToString();
    }

    TooltipInfo NeedTooltip(NeedType nt) {
        return settlerUIFunctions.NeedTooltip(selectedActor, nt);
    }

    Color NeedColor(NeedType nt) {
        return settlerUIFunctions.NeedColor(selectedActor, nt);
    }

    /// <summary>
    /// Each step that could be null returns a null icon before the icon lookup dereferences the
    /// object type.
    /// </summary>
    Texture GetEquippedTool() {
        if (selectedActor == null) {
            return null;
        }

        if (selectedActor.workSystem.equippedToolOrWeapon == null) {
            return null;
        }

        if (selectedActor.workSystem.equippedToolOrWeapon.Meta() == null) {
            return null;
        }

        return selectedActor.workSystem.equippedToolOrWeapon.GetObjectType()
            .modelInfo.icon;
    }

    string GetEquippedToolEffect() {
        // With no tool the effect shows as "0".
        return Mathf.RoundToInt(selectedActor?.workSystem.equippedToolOrWeapon?.Effect ?? 0)
                .ToString();
    }

    Color GetEquippedToolColor() {
        // The image turns white when a tool is equipped and black when it is not, so an empty slot
        // renders dark.
        return selectedActor?.workSystem.equippedToolOrWeapon != null ? Color.white : Color.black;
    }

    Color GetEquippedToolQualityColor() {
        return selectedActor?.workSystem.equippedToolOrWeapon?.ColorQuality() ?? Color.black;
    }

    /// <summary>
    /// Missing pieces become null, so the tooltip then reads "Quality: " and "Effect: " with
    /// nothing after them.
    /// </summary>
    TooltipInfo GetEquippedToolTooltip() {
        return new TooltipInfo(selectedActor?.workSystem.equippedToolOrWeapon?.GetObjectType()?.localizedName,
            "Quality: " + selectedActor?.workSystem.equippedToolOrWeapon?.TitleQuality(),
            "Effect: " + selectedActor?.workSystem.equippedToolOrWeapon?.Effect);
    }

    /// <summary>
    /// Without an actor or colour restriction, the click does nothing.
    /// </summary>
    void ColorToggle(int i) {
        var color = selectedActor?.colorRestriction;
        if (color == null) {
            return;
        }

        color.Toggle(i);
    }

    bool ColorSelected(int i) {
        return selectedActor?.colorRestriction?.ColorIsActive(i) ?? false;
    }

    /// <summary>
    /// True only when the restriction reports any colour specified; a missing actor or restriction
    /// counts as no colour mode.
    /// </summary>
    bool ColorModeActive() {
        return selectedActor?.colorRestriction?.AnyColorSpecified() ?? false;
    }

    public override void UpdateUI() {
        uiRepo.Title(gameObject)
            .UIText(infoPanelNewSelection, SettlerName);
        AddFollowButton(gameObject);
        PanelNeeds();
        uiRepo.HR(gameObject);
        PanelEquipment();
        uiRepo.HR(gameObject);
        PanelTasks();
        uiRepo.HR(gameObject);
        PanelColors();
    }

    void PanelEquipment() {
        uiRepo.Label(gameObject).UIText(localization.Get("UI.Equipment"));
        var detailGraph = uiRepo.IconGridContainer(gameObject, 1);
        uiRepo.ButtonIcon(detailGraph)
            .UIIcon(settlerEquippedTool, GetEquippedTool)
            .UIDisableHighlight()
            .UIColorImage(settlerEquippedTool, GetEquippedToolColor)
            .UIText(settlerEquippedTool, GetEquippedToolEffect)
            .UIColorText(settlerEquippedTool, GetEquippedToolQualityColor)
            .UITooltip(GetEquippedToolTooltip);
    }

    void PanelNeeds() {
        var detailGraph = uiRepo.IconGridContainer(gameObject, 1);
        NeedType[] needTypes = needRepo.Needs;
        foreach (NeedType nt in needTypes) {
            // Text and colour are bound to two signals each: everySecond tracks need decay over
            // time, and infoPanelNewSelection updates immediately when a different settler is
            // chosen.
            uiRepo.LabelIcon(detailGraph)
                .UIIcon(nt.icon)
                .UIText(everySecond, () => NeedFulfillment(nt))
                .UIText(infoPanelNewSelection, () => NeedFulfillment(nt))
                .UITooltip(() => NeedTooltip(nt))
                .UIColorImage(everySecond, () => NeedColor(nt))
                .UIColorImage(infoPanelNewSelection, () => NeedColor(nt));
        }
    }

    void PanelTasks() {
        uiRepo.Label(gameObject).UIText(localization.Get("TaskGroup._Name") + ":");
        var detailGraph = uiRepo.IconGridContainer(gameObject, 1);

        // Only selectable task groups get buttons, in the repository's priority order; level text
        // and active or enabled state refresh on settlerTaskPriority.
        foreach (var tg in taskGroupRepo.TaskGroupsByPriority.Where(t => t.Selectable)) {
            uiRepo.ButtonIcon(detailGraph)
                .UIIcon(tg.Icon)
                .UIAction(() => TaskGroupToggle(tg))
                .UIActive(settlerTaskPriority, () => TaskGroupActive(tg))
                .UIEnabled(settlerTaskPriority, () => TaskGroupPossible(tg))
                .UIText(settlerTaskPriority, () => TaskGroupLevel(tg))
                .UITooltip(() => TaskGroupTooltip(tg));
        }

        uiRepo.Label(gameObject).UIText(localization.Get("Workshop._Name") + ":");
        // Scales the grid argument with the workshop count in steps of five: 12 workshops give
        // ceil(12 / 5f) = ceil(2.4) = 3.
        int workshopColumns = Mathf.CeilToInt(objectTypeRepo.ManualWorkshops.Count() / 5f);
        var detailGraph2 = uiRepo.IconGridContainer(gameObject, workshopColumns);
        foreach (var wt in objectTypeRepo.ManualWorkshops) {
            uiRepo.ButtonIcon(detailGraph2)
                .UIIcon(iconGeneratorFinished, () => wt.modelInfo.icon)
                .UIAction(() => WorkshopToggle(wt))
                .UIActive(settlerWorkshopPriority, () => WorkshopActive(wt))
                .UIEnabled(settlerWorkshopPriority, () => WorkshopPossible(wt))
                .UIText(settlerWorkshopPriority, () => WorkshopLevel(wt))
                .UITooltip(() => WorkshopTooltip(wt));
        }

        uiRepo.DescriptionLine(gameObject, localization.Get("UI.Task.Help"));
    }

    void PanelColors() {
        uiRepo.Label(gameObject).UIText(localization.Get("UI.SelectAssignedZones"));
        var detailGraph = uiRepo.IconGridContainer(gameObject, 1);
        // Five colour slots, each using the matching bonfire model variation as its icon; slot
        // index i is what ColorToggle and ColorSelected pass to the colour restriction.
        for (int i = 0; i < 5; i++) {
            int _i = i;

            // Resolved once at build time; only the Last() lookup of that variation runs lazily
            // when iconGeneratorFinished fires.
            VoxTemplate[] variation = objectTypeRepo.Get("bonfire")
                .modelInfo.Prefabs[_i];
            uiRepo.ButtonIcon(detailGraph)
                .UIIcon(iconGeneratorFinished, () => variation.Last()
                     .icon)
                .UIActive(assignmentChanged, () => ColorSelected(_i))
                .UIAction(() => ColorToggle(_i));
        }
    }
}
