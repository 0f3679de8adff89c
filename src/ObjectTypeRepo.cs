/*
 * Holds every object type loaded by the asset loader, keyed by lower-cased name, and offers
 * filtered views and a lookup that ignores case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Zenject;

[Bind]
public class ObjectTypeRepo
{
    public Dictionary<string, ObjectType> objecttypes = new Dictionary<string, ObjectType>();

    [Inject]
    private ObjectTypeRepo(AssetLoader assetLoader)
    {
        assetLoader.LoadAll<ObjectType>(ot => Add(ot));
    }

    public IEnumerable<ObjectType> All => objecttypes.Values;

    public IEnumerable<ObjectType> ManualWorkshops => All.Where(ot => ot.CI<ManualWorkshopInfo>() != null);

    /// <summary>
    /// Yields the visible types with a full prefab that are items, crops, trees, building recipes
    /// or actors.
    /// </summary>
    public IEnumerable<ObjectType> AllWhichNeedIcons => objecttypes.Values
                .Where(ot => ot.modelInfo.PrefabFull != null && ot.modelInfo != null && !ot.InvisibleToUser &&
                             (ot.IsItem || ot.CI<PlantInfo>()?.IsCrop == true || ot.CI<PlantInfo>()?.IsTree == true ||
                             (ot.recipeInfo != null && !ot.InvisibleToUser) || ot.IsActor));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ObjectType Get(string _name)
    {
        // A null or empty name returns null with no log; an unknown name logs an error and returns
        // null, so callers must check the result.
        if (_name == null || _name == string.Empty)
            return null;
        var name = _name.ToLower();
        if (!objecttypes.ContainsKey(name)) {
            Debug.LogError(new Exception("Object Type " + name + " not found."));
            return null;
        }
        return objecttypes[name];
    }

    private void Add(ObjectType t)
    {
        if (t == null)
            throw new NullReferenceException("t");
        if (t.name == null)
            throw new NullReferenceException("name");
        // A second type with the same lower-cased name only triggers a warning before AddReplace
        // stores it under that key.
        if (objecttypes.ContainsKey(t.name.ToLower()))
            Debug.LogWarning(string.Format("Type {0} already exists.", t.name));
        if (t != null && t.name != null)
            objecttypes.AddReplace(t.name.ToLower(), t);
    }
}
