/*
 * Singleton registry of map modifiers keyed by asset name, filled in the constructor from every
 * asset the loader yields. Queries filter modifiers on their ModifierInfo fields: mandatory
 * groups, the members of one group, and the auto-spawning optional ones. Terrains lists the
 * modifiers' TerrainInfo entries, skipping null results and sorted by Tier.
 */
using UnityEngine;
using Zenject;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, -1)]
public class MapModifierRepo {
    public Dictionary<string, MapModifierInfo> Modifiers = new Dictionary<string, MapModifierInfo>();

    public IEnumerable<TerrainInfo> Terrains { get { return Modifiers.Values.Select(m => m.CI<TerrainInfo>()).NotNull().OrderBy(t => t.Tier); } }

    [Inject]
    private MapModifierRepo(AssetLoader assetLoader)
    {
        assetLoader.LoadAll<MapModifierInfo>(mi =>  AddToRepo(mi));
    }

    public void AddToRepo(MapModifierInfo mi)
    {
        if (mi == null)
        {
            throw new NullReferenceException("mi");
        }
        if (mi.name== null)
        {
            throw new NullReferenceException("mi.name");
        }
        // Dictionary.Add throws on a duplicate name, as the checks above do on a null modifier or
        // name.
        Modifiers.Add(mi.name, mi);
    }

    public MapModifierInfo Get(string mi)
    {
        return Modifiers[mi];
    }

    public IEnumerable<string> GetMandatoryGroups()
    {
        // These queries dereference ModifierInfo directly, unlike Terrains, which filters out
        // nulls, so every stored modifier needs one. A group counts as mandatory only through
        // members that are both mandatory and AutoSpawn.
        return Modifiers.Values.Where(m => m.CI<ModifierInfo>().GroupIsMandatory && m.CI<ModifierInfo>().AutoSpawn).Select(m => m.CI<ModifierInfo>().Group).Distinct();
    }

    public IEnumerable<MapModifierInfo> GetModifiersFromGroup(string groupname)
    {
        return Modifiers.Values.Where(m => m.CI<ModifierInfo>().Group == groupname);
    }

    public IEnumerable<MapModifierInfo> GetNonMandatoryModifiers()
    {
        return Modifiers.Values.Where(m => !m.CI<ModifierInfo>().GroupIsMandatory && m.CI<ModifierInfo>().AutoSpawn);
    }
}
