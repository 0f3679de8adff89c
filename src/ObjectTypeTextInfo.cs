/*
 * Builds descriptive text about one ObjectType, held in the public type field, by
 * cross-referencing the type repository: which workshop recipes consume or output it, which
 * building recipes list it, and which component infos it carries. The relation queries scan every
 * visible type's AbstractWorkshopInfo or BuildingRecipeInfo each time they are enumerated, and the
 * localized properties format their results. GetTooltipTexts assigns type and then appends a
 * description plus one line per applicable section, so every query depends on type being set
 * beforehand. Because type is a mutable field on an injected instance, any caller that assigns it
 * changes what later calls return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class ObjectTypeTextInfo
{
    public ObjectType type;
    [Inject] private ObjectTypeRepo objectTypeRepo;
    [Inject] private Localization localization;
    [Inject] private RecipieUtil recipieUtil;
    [Inject] private WorkshopRecipeRepository recipeRepo;

    /// <summary>
    /// Names of distinct workshop outputs that take this type as an input; the ?? turns a null from
    /// Cat into an empty string, which AddProductionText checks to skip the section.
    /// </summary>
    public string usedToProduceLocalized =>
        usedToProduce().Select(r => r.localizedName).Distinct().Cat() ?? string.Empty;

    public IEnumerable<ObjectType> constructedFrom()
    {
        // Parses the ingredient string of this type's building recipe, drops null and duplicate
        // entries, then resolves each name through the repository; a type without recipeInfo
        // passes null to the parser.
        return Util.ParseRecipieString(type.recipeInfo?.Ingredients).NotNull().Distinct().Select(objectTypeRepo.Get);
    }

    public IEnumerable<ObjectType> usedToProduce()
    {
        // Gathers recipes from workshops of visible types whose inputs include this type, yielding
        // each output once even when several workshops or recipes share it.
        return objectTypeRepo.All.NotNull()
            .Where(ot => !ot.InvisibleToUser)
            .Select(ot => ot.CI<AbstractWorkshopInfo>()).NotNull()
            .SelectMany(wi => wi.recipies).NotNull()
            .Where(r => r.inputs?.Contains(type) == true).NotNull()
            .Select(r => r.output)
            .NotNull().Distinct();
    }

    /// <summary>
    /// Unlike usedToProduceLocalized, duplicate names are not removed here.
    /// </summary>
    public string usedToConstructLocalized =>
        usedToConstruct().Select(ri => ri.localizedName).Cat() ?? string.Empty;

    public IEnumerable<ObjectType> usedToConstruct()
    {
        // A building matches when its Ingredients string contains this type's name anywhere in the
        // text.
        return objectTypeRepo.All.NotNull()
            .Where(ot => !ot.InvisibleToUser)
            .Select(ot => ot.CI<BuildingRecipeInfo>()).NotNull()
            .Where(ri => ri.Ingredients?.Contains(type.name) == true).NotNull()
            .Select(ri => objectTypeRepo.Get(ri.name));
    }

    public string producedFromLocalized
    {
        get
        {
            // inputs is a lazy query, so it is re-run for the Distinct pass and again for every
            // count; for example inputs Wood, Wood, Stone yield 2*Wood and 1*Stone.
            var inputs = producedFrom();
            return inputs.Distinct()
                    .Select(type => $"{inputs.Where(j => j == type).Count()}*{type.localizedName}")
                    .NotNull().Cat()
                ?? string.Empty;
        }
    }

    public IEnumerable<ObjectType> producedFrom()
    {
        // Inputs of every recipe that outputs this type are concatenated with duplicates kept,
        // which lets producedFromLocalized count how many of each are needed.
        return
            objectTypeRepo.All.NotNull()
                .Where(ot => !ot.InvisibleToUser)
                .Select(ot => ot.CI<AbstractWorkshopInfo>()).NotNull()
                .SelectMany(wi => wi.recipies).NotNull()
                .Where(r => r.output == type).NotNull()
                .SelectMany(r => r.inputs);
    }

    public IEnumerable<string> GetTooltipTexts(ObjectType _type)
    {
        // The shared type field must be assigned first, because every Add helper and query below
        // reads it.
        this.type = _type;
        var TooltipTexts = new List<string>();
        try
        {
            TooltipTexts.Add(type.localizedDesc);

            AddProductionText(TooltipTexts);
            AddRecipieText(TooltipTexts);
            AddWorkshopText(TooltipTexts);
            AddPlantText(TooltipTexts);
            AddLocomotiveText(TooltipTexts);
            AddClaimText(TooltipTexts);
            AddToolText(TooltipTexts);
            AddHitpointText(TooltipTexts);
            AddStackText(TooltipTexts);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError($"Error creating tooltips for {type.name}: {e}");
        }

        return TooltipTexts;
    }

    private void AddHitpointText(List<string> TooltipTexts)
    {
        var hi = type.CI<HitpointInfo>();
        if (hi != null)
        {
            TooltipTexts.Add("#product " + localization.Get("UI.HitpointMax", hi.MaxHitpoints));
            TooltipTexts.Add("#product " + localization.Get("UI.HitpointRegen", hi.RegenPerSecond));
        }
    }

    private void AddStackText(List<string> TooltipTexts)
    {
        // Stack size is shown only when more than one item fits in a stack.
        if (type.itemInfo != null && type.itemInfo.StackCount > 1)
            TooltipTexts.Add("#product " + localization.Get("UI.Stack", type.itemInfo.StackCount));
    }

    private void AddToolText(List<string> TooltipTexts)
    {
        var ti = type.CI<ToolInfo>();
        if (ti != null)
        {
            TooltipTexts.Add("#product " + localization.Get("UI.ToolTaskType", ti.TaskType));
            TooltipTexts.Add("#product " + localization.Get("UI.ToolBaseEffect", ti.BaseEffect));
        }
    }

    private void AddClaimText(List<string> TooltipTexts)
    {
        var ci = type.CI<ClaimInfo>();
        if (ci != null)
            TooltipTexts.Add("#product " + localization.Get("UI.ClaimRange", ci.ClaimRange));
    }

    private void AddPlantText(List<string> TooltipTexts)
    {
        var pi = type.CI<PlantInfo>();
        if (pi != null)
            TooltipTexts.Add("#product " + localization.Get("UI.GrowTime", pi.GrowTime));
    }

    private void AddLocomotiveText(List<string> TooltipTexts)
    {
        var li = type.CI<LocomotiveInfo>();
        if (li != null)
        {
            TooltipTexts.Add("#product " + localization.Get("UI.MaxSpeed", li.maxspeed));
            TooltipTexts.Add("#product " + localization.Get("UI.Acceleration", li.acceleration));
        }
    }

    private void AddWorkshopText(List<string> TooltipTexts)
    {
        var wi = type.CI<AbstractWorkshopInfo>();
        // producedHere here is a member of the workshop info, not this class's producedHere
        // method.
        if (wi != null)
            TooltipTexts.Add("#product " +
                             localization.Get("UI.ProducedHere") + ":<br>" +
                             wi.producedHere);
    }

    private void AddRecipieText(List<string> TooltipTexts)
    {
        var ri = type.CI<BuildingRecipeInfo>();
        if (ri != null)
            TooltipTexts.Add("#wrench " +
                             localization.Get("UI.BuiltFrom") + ":<br>" +
                             recipieUtil.BuiltFromLocalized(ri));
    }

    private void AddProductionText(List<string> TooltipTexts)
    {
        // Each section is added only when its localized text is non-empty, so a type with no
        // relations gets no production lines.
        if (producedFromLocalized != string.Empty)
            TooltipTexts.Add("#ingredient " +
                             localization.Get("UI.ProducedFrom") + ":<br>" +
                             producedFromLocalized);
        if (usedToProduceLocalized != string.Empty)
            TooltipTexts.Add("#product " +
                             localization.Get("UI.UsedToProduce") + ":<br>" +
                             usedToProduceLocalized);
        if (usedToConstructLocalized != string.Empty)
            TooltipTexts.Add("#wrench " +
                             localization.Get("UI.UsedToConstruct") + ":<br>" +
                             usedToConstructLocalized);
    }

    public IEnumerable<ObjectType> producedInThisWorkshop()
    {
        // An automatic workshop info takes precedence over a manual one; with neither, an empty
        // array is returned rather than null.
        AbstractWorkshopInfo wsi = type.CI<AutomaticWorkshopInfo>();
        if (wsi == null)
            wsi = type.CI<ManualWorkshopInfo>();

        if (wsi == null)
            return new ObjectType[0];

        return recipeRepo.RecipiesForWorkshop(wsi)
            .Select(r => r.output).NotNull().Distinct();
    }

    public IEnumerable<ObjectType> producedHere()
    {
        // Each recipe producing this type lists its workshops as a comma-separated string; the
        // names are split, deduplicated and resolved to types.
        return recipeRepo.RecipesToProduce(type)
            .SelectMany(r => r.Workshops.CommaSplit())
            .NotNull()
            .Distinct()
            .Select(objectTypeRepo.Get);
    }
}
