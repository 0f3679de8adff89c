/*
 * Describes one world-map island: its name, a normalized position, a visited flag and the map
 * modifiers that later build its MapInfo. Init rolls random modifiers for the position, and
 * SetModifiers replaces them by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class Island
{
    public string name;
    public Vector2 position;
    public bool visited;

    public List<ComponentInfo> modifiers;

    [NonSerialized]
    public List<Island> linkedIslands = new List<Island>();

    [Inject]
    private DiContainer diContainer;

    [Inject] MapModifierRepo mapModifierRepo;

    public void Init(Vector2 pos)
    {
        position = pos;
        Debug.Log("position = " + position);

        var mapInfo = diContainer.Instantiate<MapInfoDispatcher>().CreateFromRandom(position.x, position.y);
        // Sorting by name gives the modifiers a fixed order whatever order the dispatcher returns
        // them in.
        modifiers = mapInfo.OrderBy(x => x.name).ToList();
    }

    public MapInfo CreateMap()
    {
        // Each call builds a new MapInfo from the current modifiers, so changes made through
        // SetModifiers show up in maps created afterwards.
        var mapInfo = diContainer.Instantiate<MapInfo>();
        
        foreach (var modifier in modifiers)
        {
            mapInfo.Add(modifier);
        }

        return mapInfo;
    }

    public void SetModifiers(string mods)
    {
        this.Inject();
        // modifiers must already exist, for example from Init, because it is cleared here rather
        // than created.
        modifiers.Clear();
        
        // Each comma-separated name can map to several modifiers; SelectMany joins all of them
        // into one list.
        var rg = ExtensionMethods.CommaSplit(mods)
            .Select(mapModifierRepo.Get)
            .SelectMany(x => x)
            .ToList();
        
        modifiers.AddRange(rg);
    }
}
