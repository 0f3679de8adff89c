/*
 * Builds ScenarioInfo objects whose only content is a list of modifier names, either parsed from a
 * comma-separated string or drawn at random. A random scenario is assembled in a fixed order: one
 * modifier from each mandatory group, then up to three optional modifiers, then a terrain type
 * chosen by closeness to a world position.
 */
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using System.Linq;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, -1)]
public class ScenarioCreator
{
    [Inject]
    MapModifierRepo mapModifierRepo;

    public ScenarioInfo CreateFromModifierString(string modifiers)
    {
        ScenarioInfo info = new ScenarioInfo();
        info.Modifiers = modifiers.CommaSplit();
        return info;
    }

    public ScenarioInfo CreateRandom(float x, float y)
    {
        List<string> usedgroups = new List<string>();
        List<string> modifiers = new List<string>();

        AddRandomMandatoryModifiers(modifiers);
        AddRandomOptionalModifiers(usedgroups, modifiers);
        AddRandomTerrainModifier(x, y, modifiers);
        
        ScenarioInfo info = new ScenarioInfo();
        info.Modifiers = modifiers.ToArray();

        return info;
    }

    void AddRandomTerrainModifier(float x, float y, List<string> modifiers)
    {
        // Sorts TerrainType modifiers by squared distance from (x, y) to PositionInWorld plus up
        // to 0.25 of noise, then takes the nearest. At (0,0), terrains at (0.3,0) and (0.4,0)
        // score 0.09 and 0.16 before noise, so either can win. First throws if the group is empty.
        MapModifierInfo terraintype = mapModifierRepo.GetModifiersFromGroup("TerrainType")
            .OrderBy(tt =>
                (tt.CI<TerrainInfo>().PositionInWorld[0] - x) * (tt.CI<TerrainInfo>().PositionInWorld[0] - x) +
                (tt.CI<TerrainInfo>().PositionInWorld[1] - y) * (tt.CI<TerrainInfo>().PositionInWorld[1] - y) +
                Random.value * 0.25f)
            .First();
        modifiers.Add(terraintype.name);
    }

    void AddRandomOptionalModifiers(List<string> usedgroups, List<string> modifiers)
    {
        for (int i = 0; i < 3; i++)
        {
            MapModifierInfo optional =
            mapModifierRepo
                .GetNonMandatoryModifiers()
                .Where(m => m.CI<ModifierInfo>().SpawnOnRandomMaps)
                .Where(m1 => m1.CI<ModifierInfo>().Group == null || usedgroups.None(m2 => m1.CI<ModifierInfo>().Group == m2))
                .Where(m1 => modifiers.None(m2 => m1.name == m2))
                .RandomOrDefault();
            if (optional != null)
            {
                usedgroups.Add(optional.CI<ModifierInfo>().Group);
                modifiers.Add(optional.name);
            }
        }
    }

    void AddRandomMandatoryModifiers(List<string> modifiers)
    {
        foreach (string mg in mapModifierRepo.GetMandatoryGroups())
        {
            // One member is drawn per mandatory group. These candidates ignore AutoSpawn, although
            // the groups themselves come only from auto-spawning members.
            IEnumerable<MapModifierInfo> mandatorymodifiers = mapModifierRepo.Modifiers.Values.Where(m => m.CI<ModifierInfo>().Group == mg);
            modifiers.Add(mandatorymodifiers.RandomOrDefault().name);
        }
    }
}
