/*
 * Describes one kind of object as a collection of info components. On PostInit it caches the
 * common components and derives boolean flags from them and from the lower-cased tags in its
 * BaseInfo. PostInit runs three steps in a fixed order. Components come first, so that BaseInfo
 * and ModelInfo exist. Tags come next, and they read baseInfo. Derived properties come last, and
 * they read flags set from the tags.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Zenject;

public class ObjectType : InfoCollection, IComparable<ObjectType>
{
    /// <summary>
    /// Cached component references set in InitComponents; after PostInit, baseInfo and modelInfo
    /// are never null, while the others are null when their component is absent.
    /// </summary>
    public BaseInfo baseInfo;
    public ItemInfo itemInfo;
    public ModelInfo modelInfo;
    public BuildingInfo buildingInfo;
    public MineableInfo mineableInfo;
    public BuildingRecipeInfo recipeInfo;

    [Inject] private Localization localization;
    [Inject] private DiContainer diContainer;

    public bool IsActor;
    public bool IsItem;
    public bool IsDrink;
    public bool IsFood;
    public bool IsObstacle;
    public bool IsTree;
    public bool IsStone;
    public bool IsCrop;
    public bool IsDecoration;
    public bool IsOverhang;
    public bool IsScenery;
    public bool IsSelectable;
    public bool IsFarmLand;
    public bool IgnoresFogOfWar;
    public bool IgnoresTileHeight;
    public bool CombineMeshes;
    public bool DoRegister;

    public string localizedName;
    public string localizedDesc;

    public bool IsBuilding;
    public bool BlocksTile;
    public bool InvisibleToUser;
    public bool AddedToStuffOnTile;
    public bool NeedsCollisionBox;
    public bool ShowInDebugBuildPanel;

    public int CompareTo(ObjectType obj)
    {
        // Orders types by name, using the string's culture-sensitive comparison.
        return name.CompareTo(obj.name);
    }

    public override void PostInit()
    {
        base.PostInit();
        InitComponents();
        InitTags();
        InitDerivedProperties();
    }

    public bool ObjectHasSameType(GameObject go)
    {
        // Returns false for a null object or one without metadata, before its type is read.
        return go != null && go.Meta() != null && go.GetObjectType() == this;
    }

    private void InitDerivedProperties()
    {
        this.localizedName = localization.Get("ObjectType." + this.name);
        this.localizedDesc = localization.Get("ObjectType." + this.name + ".Desc");

        // && binds tighter than ||, so any building except a track counts, as do mineables and
        // objects with ActorInfo, ClaimInfo, BackerRaftInfo, LocomotiveInfo or InserterInfo.
        IsSelectable = mineableInfo != null || buildingInfo != null && !(buildingInfo is TrackInfo) ||
            this.CI<ActorInfo>() != null || this.CI<ClaimInfo>() != null || this.CI<BackerRaftInfo>() != null || this.CI<LocomotiveInfo>() != null || this.CI<InserterInfo>() != null
            ;
        IsBuilding = buildingInfo != null;
        // BlocksTile reads IsTree and IsItem, which InitTags must already have set.
        BlocksTile = IsTree || IsItem || IsBuilding;
        // AddedToStuffOnTile is true only for registered types that have no road, tile, actor,
        // bird or cargo ship info and are not overhang, scenery or fog-ignoring.
        AddedToStuffOnTile = !IsOverhang && !IsScenery && !IgnoresFogOfWar &&
                             this.CI<RoadInfo>() == null && this.CI<TileInfo>() == null &&
                             this.CI<ActorInfo>() == null && this.CI<BirdInfo>() == null &&
                             this.CI<CargoShipInfo>() == null && DoRegister;
        NeedsCollisionBox = IsSelectable || IsItem;
        ShowInDebugBuildPanel = !InvisibleToUser && !IsOverhang && !IsScenery && this.CI<TileInfo>() == null;
    }

    public string Category()
    {
        // A building's own category wins over the item and actor checks.
        if (buildingInfo != null)
            return buildingInfo.Category;
        if (IsItem)
            return "Item";
        if (IsActor)
            return "Actor";
        return "None";
    }

    private void InitTags()
    {
        // Tags are lower-cased so matching ignores case; for example, a tag "Crop" sets IsCrop.
        var tags = baseInfo.Tags.Select(s => s.ToLower());

        IsActor = this.CI<ActorInfo>() != null;
        IsItem = this.CI<ItemInfo>() != null;
        IsDrink = this.CI<ItemInfo>()?.IsDrink ?? false;
        IsFood = this.CI<ItemInfo>()?.IsFood ?? false;
        IsCrop = tags.Contains("crop");
        IsDecoration = tags.Contains("decoration");
        IsObstacle = tags.Contains("navmeshsource");
        IsOverhang = tags.Contains("overhang");
        IsScenery = tags.Contains("scenery");
        IsStone = tags.Contains("stone");
        IsTree = tags.Contains("tree");
        IsFarmLand = tags.Contains("farmland");
        // DoRegister is true by default; only the donotregister tag clears it.
        DoRegister = !tags.Contains("donotregister");
        CombineMeshes = tags.Contains("combinemeshes");
        IgnoresTileHeight = tags.Contains("ignoretileheight");
        IgnoresFogOfWar = tags.Contains("ignorefogofwar");
        // Tiles, projectiles, decorations, overhangs, farm land and anything tagged
        // invisibletouser are hidden from the user.
        InvisibleToUser = this.CI<TileInfo>() != null || this.CI<ProjectileInfo>() != null || IsDecoration || IsOverhang ||
            IsFarmLand || tags.Contains("invisibletouser");
    }

    private void InitComponents()
    {
        if (this.CI<BaseInfo>() == null)
            this.Add(diContainer.Instantiate<BaseInfo>());

        this.baseInfo = this.CI<BaseInfo>();
        // An even size is only logged, not rejected.
        if (baseInfo.size % 2 != 1)
            Debug.LogError($"Type {name}'s size is not odd. Only odd sizes are supported.");

        if (this.CI<ModelInfo>() == null)
            this.Add(diContainer.Instantiate<ModelInfo>());

        this.itemInfo = this.CI<ItemInfo>();
        this.modelInfo = this.CI<ModelInfo>();
        this.buildingInfo = this.CI<BuildingInfo>();
        this.mineableInfo = this.CI<MineableInfo>();
        this.recipeInfo = this.CI<BuildingRecipeInfo>();
    }
}
