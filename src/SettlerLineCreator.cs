/*
 * Builds one row of the settler management table for a single actor. CreateLine instantiates the
 * SettlerLine prefab under the given parent and fills its title with the settler's icon and given
 * name. It then adds buttons to the row's IconPanel in a fixed order: the tool, five colour zones,
 * the selectable task groups in priority order, and the manual workshops. Each button pairs its
 * icon, state or text getters with an injected signal, and its clicks and tooltips go through
 * SettlerUIFunctions.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

[Bind(Bind.From.New, Bind.As.Single, true, null, null)]
public class SettlerLineCreator
{
    [Inject] private SelectionController selectionController;
    [Inject] private ObjectTypeRepo objectTypeRepo;
    [Inject] private SettlerUIFunctions settlerUIFunctions;
    [Inject] private TaskGroupRepo taskGroupRepo;
    [Inject] private UIRepo uiRepo;
    [Inject] private CameraTarget cameraTarget;
    [Inject] private Signal.SettlerColorAssignmentChanged assignmentChanged;
    [Inject] private Signal.IconGeneratorFinished iconGeneratorFinished;
    [Inject] private Signal.ToolChanged equippedToolChanged;
    [Inject] private Signal.WorkshopPriorityChanged workshopPriorityChanged;
    [Inject] private Signal.TaskPriorityChanged taskPriorityChanged;

    /// <summary>
    /// Shared by every colour-zone button and loaded once in the constructor, so ColorZoneTexture
    /// only returns the stored textures.
    /// </summary>
    private Texture iconCheck;
    private Texture iconClose;

    private SettlerLineCreator()
    {
        iconCheck = Resources.Load<Texture>("icons/Check");
        iconClose = Resources.Load<Texture>("icons/Close");
    }

    public void CreateLine(Transform transform, ActorCC _actor)
    {
        var actor = _actor;

        var line = Resources.Load<GameObject>("ui/SettlerLine");
        var go = Object.Instantiate(line);
        go.transform.SetParent(transform, false);

        //Icon
        SetupTitle(actor, go);

        // The row prefab needs a child named IconPanel; otherwise Find returns null and the
        // gameObject access throws before any icon is added.
        var IconPanel = go.transform.Find("IconPanel").gameObject;

        AddIconForTool(actor, IconPanel);

        AddIconsForColorZones(actor, IconPanel);

        AddIconsForTaskGroups(actor, IconPanel);

        AddIconsForWorkshops(actor, IconPanel);
    }

    private void SetupTitle(ActorCC actor, GameObject go)
    {
        go.transform.Find("SettlerIcon").gameObject.UIIcon(ExtGameObject.Meta(actor).Icon);
        go.GetComponentInChildren<TextMeshProUGUI>().text = ExtGameObject.Meta(actor).givenname;
        // The first TextMeshProUGUI in the row is taken as the name label and must carry a
        // WelmeraButton. Clicking it selects this row's settler and makes the camera follow it.
        go.GetComponentInChildren<TextMeshProUGUI>().gameObject.GetComponent<WelmeraButton>().onClicked.AddListener(() =>
        {
            SelectSettler(actor);
        });
    }

    private void SelectSettler(ActorCC actor)
    {
        selectionController.SelectObject(actor.gameObject);
        cameraTarget.Follow(actor.gameObject);
    }

    private void AddIconForTool(ActorCC actor, GameObject IconPanel)
    {
        var go = uiRepo.ButtonIcon(IconPanel);
        // One icon getter is bound to the tool, task-priority and workshop-priority signals, so
        // each of those changes leads back to GetToolIcon.
        go.UIIcon(equippedToolChanged, () => GetToolIcon(actor.workSystem));
        go.UIIcon(taskPriorityChanged, () => GetToolIcon(actor.workSystem));
        go.UIIcon(workshopPriorityChanged, () => GetToolIcon(actor.workSystem));
        // Background is white while a tool or weapon is equipped and the normal colour otherwise;
        // the text is the item's Effect, or null with nothing equipped.
        go.UIColorImage(equippedToolChanged,
            () => actor.workSystem.equippedToolOrWeapon != null ? Color.white : uiRepo.ColorNormal);
        go.UIText(equippedToolChanged, () => actor.workSystem.equippedToolOrWeapon?.Effect.ToString())
            .UIDisableBackground().UIDisableHighlight();
    }

    /// <summary>
    /// Returns the equipped item's type icon. With nothing equipped it maps the ToolTaskType string
    /// to a generic icon, for example "Mining" to icons/Mine, and any unlisted type falls through
    /// to icons/Close.
    /// </summary>
    private Texture2D GetToolIcon(ActorWorkSystem aws)
    {
        if (aws.equippedToolOrWeapon != null)
            return ExtGameObject.GetObjectType(aws.equippedToolOrWeapon).modelInfo.icon;
        switch (aws.ToolTaskType())
        {
            case "Crafting":
                return Resources.Load<Texture2D>("icons/Build");
            case "Mining":
                return Resources.Load<Texture2D>("icons/Mine");
            case "Agriculture":
                return Resources.Load<Texture2D>("icons/Farm");
            case "Combat":
                return Resources.Load<Texture2D>("icons/Fight");
        }

        return Resources.Load<Texture2D>("icons/Close");
    }

    private void AddIconsForWorkshops(ActorCC actor, GameObject IconPanel)
    {
        foreach (var wt in objectTypeRepo.ManualWorkshops)
        {
            // Icon size is computed once, when the row is built, as 0.1*(1+base level) raised to
            // 0.7: level 0 gives about 0.2 and level 9 gives 1. WorkshopActive drives the
            // highlighted and active state on workshop-priority changes, and WorkshopPossible
            // drives the enabled state.
            uiRepo.ButtonText(IconPanel).UIAction(() => { settlerUIFunctions.WorkshopToggle(actor, wt); })
                .UIIcon("square").UIIconSize(Mathf.Pow(0.1f * (1 + actor.workSystem.GetWorkshopLevelBase(wt)), .7f))
                .UITooltip(() => settlerUIFunctions.WorkshopTooltip(actor, wt)).UIHighlighted(workshopPriorityChanged,
                    () => settlerUIFunctions.WorkshopActive(actor, wt)).UIActive(workshopPriorityChanged,
                    () => settlerUIFunctions.WorkshopActive(actor, wt)).UIEnabled(workshopPriorityChanged,
                    () => settlerUIFunctions.WorkshopPossible(actor, wt)).UIDisableBackground()
                .UIDisableHighlight();
        }
    }

    private void AddIconsForColorZones(ActorCC actor, GameObject IconPanel)
    {
        for (var i = 0; i < 5; i++)
        {
            // Copies the loop variable so each lambda keeps its own zone index 0 to 4; capturing i
            // itself would leave every button with the final value 5.
            var _i = i;
            var basegun = objectTypeRepo.Get("bonfire").modelInfo.Prefabs[_i];
            uiRepo.ButtonIcon(IconPanel).UIIcon(assignmentChanged, () => ColorZoneTexture(actor, _i))
                .UIActive(assignmentChanged, () => ColorZoneActive(actor, _i))
                .UIAction(() => { actor.colorRestriction?.Toggle(_i); }).UIDisableBackground().UIDisableHighlight();
        }
    }

    /// <summary>
    /// While no colour is specified, every zone shows the check icon. Once any colour is specified,
    /// active zones show check and the rest show close. A null colorRestriction also gives check.
    /// </summary>
    private Texture ColorZoneTexture(ActorCC actor, int _i)
    {
        if (actor.colorRestriction?.AnyColorSpecified() == true)
            return !actor.colorRestriction.ColorIsActive(_i) ? iconClose : iconCheck;
        return iconCheck;
    }

    private bool ColorZoneActive(ActorCC actor, int _i)
    {
        return actor.colorRestriction.ColorIsActive(_i);
    }

    private void AddIconsForTaskGroups(ActorCC actor, GameObject IconPanel)
    {
        // Only task groups marked Selectable get a button. Sizing and state wiring match the
        // workshop buttons but use the task-group level and the task-priority signal.
        foreach (var tg in taskGroupRepo.TaskGroupsByPriority.Where(t => t.Selectable))
        {
            uiRepo.ButtonIcon(IconPanel).UIAction(() => { settlerUIFunctions.TaskGroupToggle(actor, tg); })
                .UIIcon("square").UIIconSize(Mathf.Pow(.1f * (1 + actor.workSystem.GetTaskGroupLevelBase(tg)), .7f))
                .UITooltip(() => settlerUIFunctions.TaskGroupTooltip(actor, tg)).UIHighlighted(taskPriorityChanged,
                    () => settlerUIFunctions.TaskGroupActive(actor, tg)).UIActive(taskPriorityChanged,
                    () => settlerUIFunctions.TaskGroupActive(actor, tg)).UIEnabled(taskPriorityChanged,
                    () => settlerUIFunctions.TaskGroupPossible(actor, tg)).UIDisableBackground()
                .UIDisableHighlight();
        }
    }
}
