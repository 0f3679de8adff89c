/*
 * Builds the header row of the settler management screen from the SettlerLine prefab. The settler
 * icon and each icon added to its IconPanel are buttons that give the screen a sort key. The keys
 * are name, tool quality, each of five colour zones, each selectable task group in priority order
 * and each manual workshop, added in that order. Zone and workshop icons are given as functions
 * alongside the IconGeneratorFinished signal, not as fixed names.
 */
using System.Linq;
using ModestTree;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zenject;

[Bind(Bind.From.New)]
public class SettlerHeadCreator
{
    [Inject] UIRepo uiRepo;
    [Inject] ObjectTypeRepo objectTypeRepo;
    [Inject] TaskGroupRepo taskGroupRepo;



    [Inject] Signal.IconGeneratorFinished iconGeneratorFinished;



    public void CreateLine(Transform transform, SettlerManagementScreen smc)
    {
        var line = Resources.Load<GameObject>("ui/SettlerLine");
        var settlerLine = GameObject.Instantiate(line);
        settlerLine.transform.SetParent(transform, false);
        settlerLine.transform.GetComponent<Image>().enabled = false;

        SetNameHeader(settlerLine, smc);

        var IconPanel = settlerLine.transform.Find("IconPanel").gameObject;

        AddIconsForTool(IconPanel, smc);

        AddIconsForColorZones(IconPanel, smc);

        AddIconsForTaskGroups(IconPanel, smc);

        AddIconsForWorkshops(IconPanel, smc);
    }

    void SetNameHeader(GameObject go, SettlerManagementScreen smc)
    {
        go.transform.Find("SettlerIcon").gameObject.UIIcon("People")
            .AddComponent<WelmeraButton>()
            .gameObject.UIAction(() =>
            {
                // Settlers without metadata or a given name sort by an empty string.
                smc.SetSortFunction(a => a?.Meta()?.givenname ?? string.Empty);
            });
        go.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = string.Empty;
    }

    void AddIconsForTool(GameObject IconPanel, SettlerManagementScreen smc)
    {
        uiRepo.LabelIcon(IconPanel)
            .UIIcon("Build")
            .UIColorImage(uiRepo.ColorSelected)
            .UIAction(() => {
                // Quality is negated, so in an ascending sort quality 5 (-5) comes before quality
                // 3 (-3); a settler with no tool yields null, which ?? turns into 999, placing it
                // last.
                smc.SetSortFunction(a => a?.workSystem?.equippedToolOrWeapon?.Quality * -1f ?? 999f);
            })
            .UITooltip("UI.ToolAssignment");
    }

    void AddIconsForWorkshops(GameObject IconPanel, SettlerManagementScreen smc)
    {
        foreach (var wt in objectTypeRepo.ManualWorkshops)
        {
            uiRepo.LabelIcon(IconPanel)
                .UIIcon(iconGeneratorFinished, () => wt.modelInfo.icon)
                .UITooltip( ()=> new TooltipInfo(wt) )
                .UIAction(() => {
                    // The negated level puts higher workshop levels first, like the task group
                    // keys.
                    smc.SetSortFunction(a => -a.workSystem.GetWorkshopLevelBase(wt));
                })
                .UIRawImageColoring(false)
                .UIColorImage(UnityEngine.Color.white);
        }
    }
    void AddIconsForColorZones(GameObject IconPanel, SettlerManagementScreen smc)
    {
        for (int i = 0; i < 5; i++)
        {
            // A copy for each pass, because all the lambdas would otherwise share the loop
            // variable i and see 5.
            var _i = i;
            // Needs at least five bonfire prefab variations; the icon comes from the last entry of
            // each.
            var variation = objectTypeRepo.Get("bonfire").modelInfo.Prefabs[_i];
            uiRepo.LabelIcon(IconPanel)
                .UIIcon(iconGeneratorFinished, () => variation.Last().icon)
                .UIColorImage(Color.white)
                .UIAction(() =>
                {
                    // The key is true for settlers without this colour active; false orders before
                    // true, so those with it come first.
                    smc.SetSortFunction(a => a.colorRestriction.ColorIsActive(_i) == false);
                })
                .UITooltip("UI.ZoneAssignment")
                .UIRawImageColoring(false);
        }
    }
    
    void AddIconsForTaskGroups(GameObject IconPanel, SettlerManagementScreen smc)
    {
        foreach (var tg in taskGroupRepo.TaskGroupsByPriority.Where(t=>t.Selectable))
        {
            uiRepo.LabelIcon(IconPanel)
                .UIIcon(tg.Icon)
                .UIAction(() => { smc.SetSortFunction(a => -a.workSystem.GetTaskGroupLevelBase(tg)); })
                .UIColorImage(uiRepo.ColorSelected)
                .UITooltip( ()=> new TooltipInfo( tg.LocalizedName, new[]{tg.LocalizedDesc} ) );


        }
    }
}
