/*
 * Resolves building ingredient strings into object types and finds concrete objects to satisfy a
 * list of inputs, drawn from stockpiles, all tagged items or tiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class RecipieUtil
{
    [Inject] TagRepo tagRepo;

    [Inject] ObjectTypeRepo objectTypeRepo;

    public IEnumerable<ObjectType> AllInputTypes(BuildingRecipeInfo ri)
    {
        // Null when there is no ingredient string; otherwise each ingredient type once, whereas
        // BuiltFrom keeps duplicates as quantities.
        return (ri.Ingredients == null)
                ? null
                : Util.ParseRecipieString(ri.Ingredients).Distinct().Select(objectTypeRepo.Get)
            ;
    }


    public IEnumerable<ObjectType> BuiltFrom(BuildingRecipeInfo ri)
    {
        return (ri.Ingredients == null)
                ? null
                : Util.ParseRecipieString(ri.Ingredients).Select(objectTypeRepo.Get)
            ;
    }


    public string BuiltFromLocalized(BuildingRecipeInfo ri)
    {
        // The null-conditional skips the chain when BuiltFrom is null, giving an empty string;
        // Stone, Stone, Wood becomes 2*Stone and 1*Wood.
        return BuiltFrom(ri)
            ?.Distinct()
            .Select(type => $"{BuiltFrom(ri).Where(j => j == type).Count()}*{type.localizedName}")
            .Cat() ?? string.Empty;
    }

    public IEnumerable<GameObject> AvailableIngredients(ObjectType input, ActorCC actor,
        IEnumerable<StockpileZoneCC> stockpiles = null, bool ignoreAccess = false)
    {
        // With no stockpiles or an empty sequence, every tracked item in tagRepo is a candidate.
        IEnumerable<GameObject> inputs =
            (stockpiles == null || stockpiles.Count() <= 0)
                ? tagRepo.Items
                : stockpiles.NotNull().SelectMany(sp => sp.ProvidedItems())
            ;

        // The access check is skipped when actor is null or ignoreAccess is set; only objects of
        // the requested type remain.
        return inputs.AvailableElements().Where
                (i => actor == null || ignoreAccess || actor.CanAccess(i)).Where(o => o.GetObjectType() == input)
            ;
    }

    public List<GameObject> FetchIngredients(IEnumerable<ObjectType> inputs, ActorCC actor,
        IEnumerable<StockpileZoneCC> stockpiles = null, bool ignoreAccess = false)
    {
        var ret = new List<GameObject>();
        // Each input entry claims a different object, so two Wood inputs need two distinct Wood
        // objects; if any is missing the whole fetch returns null.
        foreach (var input in inputs)
        {
            GameObject o = AvailableIngredients(input, actor, stockpiles, ignoreAccess)
                .Where(i => !ret.Contains(i)).FirstOrDefault();
            if (o == null)
                return null;
            ret.Add(o);
        }

        return ret;
    }

    public List<GameObject> FetchIngredients(IEnumerable<ObjectType> inputs, List<Tile> InputTiles)
    {
        var ret = new List<GameObject>();
        foreach (var input in inputs)
        {
            var o = InputTiles.SelectMany(t => t.itemsOnTile).Where(i => i.GetObjectType() == input)
                .Where(i => !ret.Contains(i)).FirstOrDefault();
            if (o == null)
                return null;
            ret.Add(o);
        }

        return ret;
    }
}
