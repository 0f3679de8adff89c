/*
 * Keeps reactive lists of live game objects, one for all objects and one per category flag of
 * their ObjectType. AddToTagLists and RemoveFromTagLists keep the lists in step, placing an object
 * in every category whose flag is set, so one object can sit in several lists. The counting and
 * lookup methods read these lists, while CheckForNull, AssertEmpty and Clear support diagnostics
 * and resetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Zenject;
using UnityEngine;

[Bind(
    Bind.From.New, 
    Bind.As.Single, 
    /* asImplicit */ true, 
    null,
    /* conventional */ null, 
    Bind.SceneAll)]
public class TagRepo
{
    /// <summary>
    /// As ReactiveCollections, these lists notify subscribers of each add and remove.
    /// </summary>
    public ReactiveCollection<GameObject> Items = new ReactiveCollection<GameObject>();

    public ReactiveCollection<GameObject> Drink = new ReactiveCollection<GameObject>();

    public ReactiveCollection<GameObject> Food = new ReactiveCollection<GameObject>();

    public ReactiveCollection<GameObject> StuffWotBlocks = new ReactiveCollection<GameObject>();

    public ReactiveCollection<GameObject> AllObjects = new ReactiveCollection<GameObject>();

    public int CountItems(ObjectType type)
    {
        return Items.Where(type.IsOfType).Count();
    }

    public IEnumerable<GameObject> ByType(ObjectType type) => AllObjects.Where(type.IsOfType);

    public int CountObjects(ObjectType type)
    {
        return AllObjects.Where(type.IsOfType).Count();
    }

    internal void AddToTagLists (GameObject go)
    {
        AllObjects.Add (go);
        if (go.GetObjectType().IsItem)          Items.Add(go);
        if (go.GetObjectType().IsDrink)         Drink.Add(go);
        if (go.GetObjectType().IsFood)          Food.Add(go);
        if (go.GetObjectType().BlocksTile)      StuffWotBlocks.Add(go);
    }

    internal void RemoveFromTagLists(GameObject go)
    {
        // Removal re-reads the type flags, so the object leaves the same lists it joined only if
        // those flags are unchanged since it was added.
        AllObjects.Remove (go);
        if (go.GetObjectType().IsItem)          Items.Remove(go);
        if (go.GetObjectType().IsDrink)         Drink.Remove(go);
        if (go.GetObjectType().IsFood)          Food.Remove(go);
        if (go.GetObjectType().BlocksTile)      StuffWotBlocks.Remove(go);
    }

    public void CheckForNull()
    {
        // Each null entry is reported separately, naming the list that holds it.
        foreach (var i in AllObjects)           { if (i == null) Debug.LogError("Null entry in TagRepo.AllObjects"); }
        foreach (var i in Items)                { if (i == null) Debug.LogError("Null entry in TagRepo.Items"); }
        foreach (var i in Drink)                { if (i == null) Debug.LogError("Null entry in TagRepo.Drink"); }
        foreach (var i in Food)                 { if (i == null) Debug.LogError("Null entry in TagRepo.Food"); }
        foreach (var i in StuffWotBlocks)       { if (i == null) Debug.LogError("Null entry in TagRepo.StuffWotBlocks"); }
    }

    internal void AssertEmpty()
    {
        // Logs one error per object still registered; nothing is removed.
        foreach (var go in AllObjects)
        {
            Debug.LogError($"TagRepo not empty: {go}");
        }
    }

    internal void Clear()
    {
        AllObjects.Clear();
        Items.Clear();
        Drink.Clear();
        Food.Clear();
        StuffWotBlocks.Clear();
    }
}
