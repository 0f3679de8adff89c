/*
 * Tracks which object types have appeared in the world and unlocks each building whose recipe
 * types have all been seen. The first sighting of a type triggers CheckAndUnlockTypes, and newly
 * constructable types produce a player message and the BuildableOptionsChanged signal. A coroutine
 * also calls ReservedResources.CheckUnblock every half second for as long as the component runs
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using System.Linq;
using Zenject;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single)]
public class UnlockChecker : MonoBehaviour
{
    public List<ObjectType> ObjectTypesPresentInWorld;
    public List<ObjectType> ConstructableObjectTypes;
    [Inject]
    private ObjectTypeRepo objectTypeRepo;
    [Inject]
    [UsedImplicitly]
    private Localization localization;
    [Inject]
    [UsedImplicitly]
    private RecipieUtil recipieUtil;
    [Inject]
    [UsedImplicitly]
    private TileManager tileManager;
    [Inject]
    [UsedImplicitly]
    private Signal.EventHappened eventHappened;
    [Inject]
    [UsedImplicitly]
    private Signal.BuildableOptionsChanged buildableOptionsChanged;

    public bool Buildable(ObjectType type)
    {
        return ConstructableObjectTypes.Contains(type);
    }

    IEnumerator CheckUnblock()
    {
        while (true)
        {
            ReservedResources.CheckUnblock();
            yield return Util.HalfSecond;
        }
    }

    void Awake()
    {
        // The lists are created here, before Start runs its first check.
        ObjectTypesPresentInWorld = new List<ObjectType>();
        ConstructableObjectTypes = new List<ObjectType>();
        StartCoroutine(CheckUnblock());
    }

    void Start()
    {
        // This first check already unlocks recipes whose component list is empty, since All over
        // no elements is true.
        CheckAndUnlockTypes();
    }

    public void RegisterType(GameObject __go)
    {
        RegisterType(__go.GetObjectType(), __go);
    }

    public void RegisterType(ObjectType __type, GameObject __go)
    {
        // Only the first sighting of each type triggers an unlock check.
        if (ObjectTypesPresentInWorld.Contains(__type))
        {
            return;
        }

        ObjectTypesPresentInWorld.Add(__type);

        var newOptionTypes = CheckAndUnlockTypes();
        Debug.Log(string.Format("Register type {0} as known, adds {1}.", __type.name, newOptionTypes.Select(a => a.name).Cat("+")));
        if (newOptionTypes.Count > 0)
        {
            // The message names each new option, uses the bracketed internal name when a type has
            // no localized name, and points at the tile of the object that caused it.
            eventHappened.Fire(new MessageInfo
            {
                text = localization.Get("Message.NewBuildOptions", __type.localizedName)
                      + "\n#wrench" + newOptionTypes.Select<ObjectType, string>(t => t.localizedName == null ? "(" + t.name + ")" : t.localizedName).Cat(", "),
                place = tileManager.Get(__go),
                icon = "Build"
            });

            buildableOptionsChanged.Fire();
        }
    }

    /// <summary>
    /// Check all types with a building recipe and check
    /// if they are now constructable
    /// based on the types present in the world: if they can be built from them.
    /// </summary>
    private List<ObjectType> CheckAndUnlockTypes()
    {
        // A recipe passes once every type it is built from has been seen, e.g. one built from wood
        // and stone unlocks when both are registered.
        List<ObjectType> newOptionTypes = objectTypeRepo.All
            .Where(t => t.CI<BuildingRecipeInfo>() != null)
            .Where(t => !ConstructableObjectTypes.Contains(t)) // and isnt already unlocked
            .Where(
                t => recipieUtil.BuiltFrom(t.CI<BuildingRecipeInfo>()) // and can be built
                        .All(i => ObjectTypesPresentInWorld.Contains(i))
            ).ToList();
        if (newOptionTypes.Count > 0)
        {
            // The build panel rebuilds its categories before the list grows; FindObjectOfType
            // finds it only when it is active in the scene.
            var buildPanel = FindObjectOfType<BuildPanel>();
            if (buildPanel != null)
            {
                buildPanel.InitCategories();
            }
        }

        // Added after the query, so later calls exclude these types and report each one only once.
        ConstructableObjectTypes.AddRange(newOptionTypes);
        return newOptionTypes;
    }
}
