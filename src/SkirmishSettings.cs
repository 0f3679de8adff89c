/*
 * Holds the skirmish setup chosen in the menu: the active map modifiers, the seed and the selected
 * scenario. It fires SkirmishSettingsChanged after every change so the settings screen can
 * recolour its buttons. Defaults are three modifiers added at injection.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneMenu)]
public class SkirmishSettings
{
    [Inject] MapModifierRepo mapModifierRepo;
    [Inject] MainMenuController mainMenuController;
    [Inject] InputUtil inputUtil;
    [Inject] Signal.SkirmishSettingsChanged settingsChanged;

    public List<MapModifierInfo> modifiers = new List<MapModifierInfo>();
	public int MapSeed;
    public ScenarioInfo scenarioInfo;

    [Inject]
    void Init()
    {
        modifiers.Add(mapModifierRepo.Get("TerrainGrassland"));
        modifiers.Add(mapModifierRepo.Get("MapSizeSmall"));
        modifiers.Add(mapModifierRepo.Get("SpawnSettlers"));
    }

    public void Toggle(MapModifierInfo mi)
    {
        var modinfo = mi.CI<ModifierInfo>();
        
        // Any manual toggle clears the scenario selection.
        scenarioInfo = null;
        // Grouped modifiers act like radio buttons, so choosing one removes every other modifier
        // of the same group. A selected one is removed only if its group is not mandatory, or
        // while control is held.
        if (modinfo.Group != null && modinfo.Group != string.Empty)
        {
            if (modifiers.Contains(mi))
            {
                if (inputUtil.control() || !modinfo.GroupIsMandatory) 
                    modifiers.Remove(mi);
            } else
            {
                modifiers.RemoveAll((m) => m.CI<ModifierInfo>().Group == modinfo.Group);
                modifiers.Add(mi);
            }
        } else
        modifiers.Toggle(mi);

        settingsChanged.Fire();
    }

    public void StartGame() {
        mainMenuController.StartActualMap(this);
    }

    public void ApplyScenario(ScenarioInfo si)
    {
        modifiers.Clear();
        foreach (var s in si.Modifiers)
        {
            modifiers.Add(mapModifierRepo.Get(s));
        }
        MapSeed = si.MapSeed;

        scenarioInfo = si;

        settingsChanged.Fire();
    }

    internal void RandomizeSeed()
    {
        // The seed is drawn from 0 to 99999.
        MapSeed = new System.Random().Next(100000);
        settingsChanged.Fire();
    }
}
