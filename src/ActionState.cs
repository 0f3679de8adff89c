/*
 * Player commands chosen through the input manager: DoBuild previews a building under the cursor,
 * checks that every tile of its square footprint can be built on, and places it, while
 * DoDebugBuild places anything anywhere. DoCancelOrder and DoRemoveZone clear jobs, zones and
 * buildings from a selected tile area, and DoFollow points the camera at the selected actor. The
 * build actions share the type set by SetType and the rotation turned in UpdateBlueprint. Activate
 * gives CanBuild to the BuildableOverlay, so the tile colors follow the same rule as Valid.
 * DebugModeState holds the flag that DoRemoveZone checks before its debug wipe.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class DoBuild : AbstractDo
{
    /// <summary>
    /// Degrees about the vertical axis, stepped by 90 and kept at 0, 90, 180 or 270; Create passes
    /// it to the factory as the placed object's rotation.
    /// </summary>
    public int rotation = 0;

    /// <summary>
    /// Set through SetType and protected so DoDebugBuild builds the same type; the preview,
    /// footprint and placement code all dereference it, so SetType must run before they are used.
    /// </summary>
    protected ObjectType type;

    [Inject] private ObjectFactory objectFactory;
    [Inject] private ObjectDestroyer objectDestroyer;
    [Inject] private ObjectTypeRepo objectTypeRepo;
    [Inject] private VoxelModel voxelModel;
    [Inject] private InputUtil inputUtil;

    public override Texture2D CursorIcon()
    {
        return cursorRepo.construct;
    }

    /// <summary>
    /// The overlay is recolored at once because CanBuild reads the new type's
    /// CanBuildOutsideTerritory.
    /// </summary>
    public void SetType(ObjectType t)
    {
        type = t;
        BlueprintManager.Clear();
        if (buildableOverlay != null)
            buildableOverlay.UpdateTexture();
    }

    public override Texture2D Icon()
    {
        if (type != null)
            return type.modelInfo.icon;
        else
            return null;
    }

    public override void UpdateBlueprint(GameObject blueprint)
    {
        if (Input.GetButtonDown("Rotate"))
        {
            // For example 270 + 90 = 360 wraps back to 0, so repeated presses cycle through four
            // orientations.
            rotation += 90;

            if (rotation >= 360)
                rotation -= 360;

            // Only the preview turns here; Create reads the stored rotation when the building is
            // placed.
            blueprint.transform.rotation = Quaternion.AngleAxis(rotation, Vector3.up);
        }
    }

    public override void UpdateBlueprintPosition(GameObject blueprint, Vector3 pos)
    {
        blueprint.transform.position = ToActualPosition(pos);
    }

    public Vector3 ToActualPosition(Vector3 pos)
    {
        return pos.Round();
    }

    /// <summary>
    /// The preview is the full prefab plus fence pieces outlining the footprint, drawn at 0.6
    /// transparency, with an indication arrow when the model asks for one.
    /// </summary>
    public override GameObject CreateCursorObject()
    {
        var go = voxelModel.Instantiate(type.modelInfo.PrefabFull);

        AddSizeIndicator(go);

        //Grayobject
        go.MakeTransparent(0.6f);

        //arrow
        if (type.modelInfo.ShowIndicationArrow)
            objectFactory.Create(objectTypeRepo.Get("IndicationArrow"), 0, 0, go, 1f, 0f);

        return go;
    }

    /// <summary>
    /// Integer division sets the border: size 3 gives offsets -1..1, so 3 iterations × 4 sides = 12
    /// pieces, and size 4 runs -2..2 for 20 pieces.
    /// </summary>
    void AddSizeIndicator(GameObject go)
    {
        var prefab = Resources.Load<GameObject>("misc/FenceSP");
        for (int i = -type.baseInfo.size/2; i <= type.baseInfo.size / 2; i++)
        {
            Object.Instantiate(prefab, new Vector3(-type.baseInfo.size/2, 0, i), Quaternion.AngleAxis(90, Vector3.up), go.transform);
            Object.Instantiate(prefab, new Vector3(type.baseInfo.size/2, 0, i), Quaternion.AngleAxis(270, Vector3.up), go.transform);

            Object.Instantiate(prefab, new Vector3(i, 0, -type.baseInfo.size/2), Quaternion.AngleAxis(0, Vector3.up), go.transform);
            Object.Instantiate(prefab, new Vector3(i, 0, type.baseInfo.size/2), Quaternion.AngleAxis(180, Vector3.up), go.transform);
        }
    }

    /// <summary>
    /// Other non-overlapping buildings on every covered tile are destroyed, and the new object is
    /// excluded because it can already be among a tile's contents. Types that are not InstaBuild
    /// get a ConstructionJobCC seeded with their recipe, so they start as a construction site.
    /// </summary>
    public virtual GameObject Create(Tile tile)
    {
        var go = objectFactory.Create(type, tile.x, tile.y, null, 0f, rot: rotation, faction: Faction.Player);

        var building = go.GetObjectType().buildingInfo;
        if (building != null && !building.CanOverlap)
        {
            foreach (var t in TilesCoveredByBuilding(tile))
            {
                var overlappers = t.stuffOnTile.Where(s => s != go && s.GetObjectType().buildingInfo != null && !s.GetObjectType().buildingInfo.CanOverlap);
                if (overlappers != null)
                {
                    objectDestroyer.Destroy(overlappers);
                }
            }
        }

        if (!type.recipeInfo.InstaBuild)
            go.AddComponentInject<ConstructionJobCC>().Init(type.recipeInfo);

        return go;
    }

    /// <summary>
    /// A tile must be walkable, buildable ground, empty, and owned by the player; land outside the
    /// territory passes only when the recipe allows it, and a null type or recipe counts as not
    /// allowed.
    /// </summary>
    bool CanBuild(Tile t)
    {
        return t.type.Walkable && t.type.BuildableGround && t.stuffOnTile.Count == 0 && (t.faction == Faction.Player || type?.recipeInfo?.CanBuildOutsideTerritory == true);
    }

    /// <summary>
    /// With no overlay in the scene, the action still works, just without tile coloring.
    /// </summary>
    public override void Activate()
    {
        if (buildableOverlay == null)
            return;

        buildableOverlay.Activate(CanBuild);
    }

    public override void Deactivate()
    {
        if (buildableOverlay == null)
            return;
        buildableOverlay.Deactivate();
    }

    /// <summary>
    /// Every tile of the size × size square around the tile must pass CanBuild.
    /// </summary>
    public virtual bool Valid(Tile tile)
    {
        return TilesCoveredByBuilding(tile).All(t => CanBuild(t));
    }
    IEnumerable<Tile> TilesCoveredByBuilding(Tile tile)
    {
        return tileManager.TilesAroundSquare(tile.x, tile.y, type.baseInfo.size);
    }

    /// <summary>
    /// Where is lazy, so each tile is checked only after the buildings for earlier tiles in the
    /// same selection have been created. Holding control skips the faction assignment on the new
    /// object.
    /// </summary>
    public override void OnSelect(GameObject _go, IEnumerable<Tile> tiles)
    {
        foreach(var t in tiles.Where(tile => Valid(tile)))
        {
            soundEvent.Fire("PlaceBuilding", null);
            var go = Create(t);
            var ctrl = go.GetComponent<ActorCC>();
            ctrl?.Activate();

            if (!inputUtil.control())
                go.Meta().SetFaction(Faction.Player);
        }
    }

    /// <summary>
    /// Build placement uses no markers.
    /// </summary>
    public override IEnumerable<GameObject> CreateMarkersFor(Vector3 pos)
    {
        return null;
    }
}

//cancel the selected order
public class DoCancelOrder : AbstractDo
{
    [Inject] private UniRx.ReactiveCollection<MiningJobCC> miningJobs;
    [Inject] private UniRx.ReactiveCollection<LoadingJobCC> loadingJobs;

    public static bool DebugRemoveUsed;

    public override string IconName()
    {
        return "Close";
    }

    public override string ButtonID()
    {
        return "CancelOrder";
    }

    /// <summary>
    /// Plays the zone sound, then removes every mining and loading job whose tile lies in the
    /// selection.
    /// </summary>
    public override void OnSelect(GameObject go, IEnumerable<Tile> tiles)
    {
        soundEvent.Fire("PlaceZone", null);
        CancelMiningJobs(tiles);
        CancelLoadingJobs(tiles);
    }

    private void CancelMiningJobs(IEnumerable<Tile> tiles)
    {
        // ToList copies the matches first, so the loop does not enumerate the live collection
        // while its entries are destroyed; only the job component is destroyed, not its
        // GameObject.
        foreach(var mj in miningJobs.Where(mj => tiles.Contains(tileManager.Get(mj))).ToList())
        {
            Object.Destroy(mj);
        }
    }

    private void CancelLoadingJobs(IEnumerable<Tile> tiles)
    {
        foreach (var mj in loadingJobs.Where(mj => tiles.Contains(tileManager.Get(mj))).ToList())
        {
            Object.Destroy(mj);
        }
    }
}

/// <summary>
/// This variant skips placement checks, places an Enemy-faction object while control is held, grows
/// plants, and starts track laying for track pieces.
/// </summary>
public class DoDebugBuild : DoBuild
{
    /// <summary>
    /// Its own injected copies, because the base class fields are private.
    /// </summary>
    [Inject] private ObjectFactory objectFactory;
    [Inject] private InputUtil inputUtil;

    [InjectOptional] private TrackLayer trackLayer;

    public override GameObject Create(Tile tile)
    {
        var go = objectFactory.Create(type, tile.x, tile.y, null, 0f, rot:rotation, faction:inputUtil.control()? Faction.Enemy : Faction.Player);
        // Grow(1000) is applied to a new plant so that debug plants are not placed as seedlings.
        go?.GetComponent<PlantCC>()?.Grow(1000);

        // A track piece ends the current action and hands over to TrackLayer, when one exists, to
        // continue laying from it at the current rotation.
        if (go.HasComponent<TrackCC>())
        {
            inputManager.currentAction?.Deactivate();
            trackLayer?.StartNewTrack(go, rotation);
        }

        return go;
    }

    /// <summary>
    /// Any tile is accepted, regardless of ground, occupancy or territory.
    /// </summary>
    public override bool Valid(Tile tile)
    {
        return true;
    }
}

public class DoFollow : MonoBehaviour
{
    [Inject] private CameraTarget cameraTarget;

    public void Update()
    {
        if (Input.GetButtonDown("Follow"))
            Execute();
    }

    public void Execute()
    {
        // With no actor selected, the conditional access passes null to Follow.
        cameraTarget.Follow(SettlerIPC.selectedActor?.gameObject);
    }
}

//State telling that the debugmode is active or not. That way it can be changed with the panel
[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class DebugModeState
{
    /// <summary>
    /// DoRemoveZone performs its control-click wipe only while this is true.
    /// </summary>
    public bool active = true;
}

public class DoRemoveZone : AbstractDo
{
    [Inject] private UniRx.ReactiveCollection<ConstructionJobCC> constructionControllers;
    [Inject] private UniRx.ReactiveCollection<ManualWorkshopCC> manualWorkshopCCs;
    [Inject] private UniRx.ReactiveCollection<InserterCC> inserterCCs;
    [Inject] private UniRx.ReactiveCollection<DepotStorageCC> depotStorageCCs;
    [Inject] private UniRx.ReactiveCollection<HouseCC> houseCCs;
    [Inject] private UniRx.ReactiveCollection<SocialBuildingCC> socialBuildingCCs;
    [Inject] private UniRx.ReactiveCollection<WallCC> wallCCs;
    [Inject] private UniRx.ReactiveCollection<TrackCC> trackCCs;
    [Inject] private UniRx.ReactiveCollection<ClaimCC> claimCCs;
    [Inject] private UniRx.ReactiveCollection<ExitHopperCC> exitCCs;
    [Inject] private UniRx.ReactiveCollection<EntryHopperCC> entryCCs;
    [Inject] private UniRx.ReactiveCollection<ZeppelinStationCC> zeppelinStationCCs;
    [Inject] private UniRx.ReactiveCollection<ConveyorBeltCC> conveyorBeltCCs;
    [Inject] private UniRx.ReactiveCollection<ActorCC> actors;
    [Inject] private UniRx.ReactiveCollection<RoadCC> roadCCs;
    [Inject] private UniRx.ReactiveCollection<DecorationCC> decorationCCs;
    [Inject] private InputUtil inputUtil;
    [Inject] private ObjectDestroyer objectDestroyer;
    [Inject] private DebugModeState debugModeState;

    public static bool DebugRemoveUsed;

    public override string IconName()
    {
        return "RemoveZone";
    }

    public override string ButtonID()
    {
        return "ClearZone";
    }

    /// <summary>
    /// The chain is rebuilt on each read, so it always reflects the current contents of the
    /// injected collections.
    /// </summary>
    public IEnumerable<MetaWorldObjectController> DeconstructableStuff => manualWorkshopCCs.Concat<MetaWorldObjectController>(inserterCCs).Concat<MetaWorldObjectController>(depotStorageCCs)
        .Concat<MetaWorldObjectController>(houseCCs).Concat<MetaWorldObjectController>(socialBuildingCCs).Concat<MetaWorldObjectController>(wallCCs).Concat<MetaWorldObjectController>(claimCCs)
            .Concat<MetaWorldObjectController>(roadCCs).Concat<MetaWorldObjectController>(exitCCs).Concat<MetaWorldObjectController>(entryCCs).Concat<MetaWorldObjectController>(decorationCCs)
            .Concat<MetaWorldObjectController>(trackCCs).Concat<MetaWorldObjectController>(zeppelinStationCCs)
            .Concat<MetaWorldObjectController>(conveyorBeltCCs);

    public override void OnSelect(GameObject go, IEnumerable<Tile> tiles)
    {
        soundEvent.Fire("PlaceZone", null);
        // A control-click while debug mode is on destroys everything on the tiles outright instead
        // of removing zones and queuing deconstruction.
        if(inputUtil.control() && debugModeState.active)
        {
            // Distinct keeps an object that spans several selected tiles from being destroyed more
            // than once.
            var lst = tiles.SelectMany(t => t.stuffOnTile).Distinct().ToList();
            foreach (var stuff in lst)
            {
                objectDestroyer.Destroy(stuff);
            }

            foreach (var stuff in actors.Where(a => tiles.Contains(tileManager.Get(a))).ToList())
            {
                objectDestroyer.Destroy(stuff.gameObject);
            }

            foreach (var stuff in roadCCs.Where(r => tiles.Contains(tileManager.Get(r))).ToList())
            {
                objectDestroyer.Destroy(stuff.gameObject);
            }


            // Records that the debug wipe was used.
            DebugRemoveUsed = true;
        }
        else
        {
            // Normal path, in order: clear zone tiles, destroy construction sites, then remove or
            // deconstruct finished buildings.
            RemoveZones(tiles);
            RemoveConstructionJobs(tiles);
            DeleteOrCreateDeconstructjobs(tiles);
        }
    }

    private void RemoveZones(IEnumerable<Tile> tiles)
    {
        tiles.Where(t => t.zone != null).ForEach(t => t.zone.RemoveTile(t));
    }

    /// <summary>
    /// Instant-build types are destroyed right away; all others, including those without a recipe,
    /// go through ToggleComponent&lt;DeconstructCC&gt; instead.
    /// </summary>
    private void DeleteOrCreateDeconstructjobs(IEnumerable<Tile> tiles)
    {
        var removableWorkShops = DeconstructableStuff.Where(wc => tiles.Contains(tileManager.Get(wc))).ToList();
        foreach (var workshop in removableWorkShops)
        {
            if (workshop.GetObjectType().recipeInfo?.InstaBuild == true)
            {
                objectDestroyer.Destroy(workshop.gameObject);
            }
            else
            {
                workshop.gameObject.ToggleComponent<DeconstructCC>();
            }
        }
    }

    private void RemoveConstructionJobs(IEnumerable<Tile> tiles)
    {
        // ToList snapshots the matches before destruction changes the collection.
        var removableConJobs = constructionControllers.Where(wc => tiles.Contains(tileManager.Get(wc))).ToList();
        foreach (var conJob in removableConJobs)
        {
            objectDestroyer.Destroy(conJob.gameObject);
        }
    }
}

public class DoTrack : AbstractDo
{
}
