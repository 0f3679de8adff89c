/*
 * Builds a world object from an ObjectType. It instantiates the model prefab, then names,
 * registers, positions, scales and parents it. Next it adds a collider, random modifiers,
 * special-effect children, an animation controller and one component per component info.
 * Afterwards the object either triggers mesh combining on its group parent or joins the tag lists,
 * registers as a drop on the tiles it covers and enters the reactive collections. Types that do
 * not register are removed from the meta registry again at the end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UniRx;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

[Bind]
public class ObjectFactory
{
    [Inject]
    private ObjectTypeRepo objectTypeRepo;
    [Inject]
    private GameObjectManager gameObjectManager;
    [Inject]
    private TileManager tileManager;
    [Inject]
    private DiContainer diContainer;
    [Inject]
    private VoxelModel voxelModel;
    [Inject]
    private TagRepo tagRepo;
    [Inject]
    private MetaRepositoryRegistrationService metaRepository;
    [Inject]
    private MineableContentCreator mineableContentCreator;
    [Inject]
    private DynamicObjectRepo dynamicObjectRepo;

    [Inject]
    private Signal.InvalidateNavmesh invalidateNavmesh;

    [Inject]
    private PlayerSettings settings;
    [Inject]
    private ObjectPositionManager positionManager;
    [Inject]
    private ObjectMaterialCombiner materialCombiner;

    /// <summary>
    /// Per-name counter used by FindNextNumber. It only ever increases, so a number is not handed
    /// out again after its object is destroyed.
    /// </summary>
    private Dictionary<string, int> countByType = new Dictionary<string, int>();

    public ObjectFactory()
    {
    }

    /// <summary>
    /// Copies another object's placement: its world x and z become the ground coordinates and its y
    /// rotation is kept. The height is recomputed, because z is passed as 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GameObject Create(ObjectType type, GameObject at)
    {
        return Create(type, at.transform.position.x, at.transform.position.z, null, 0, at.transform.rotation.eulerAngles.y, -1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GameObject Create(ObjectType type, Tile at)
    {
        if (type == null)
            throw new System.NullReferenceException("type");
        if (at == null)
            throw new System.NullReferenceException("at");

        return Create(type, at.x, at.y, null);
    }

    /// <summary>
    /// At the origin; the caller parents or places it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GameObject Create(string type)
    {
        return Create(type, 0, 0);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GameObject Create(string type, float x, float y, GameObject parent = null, float z = 0, float rot = 0, int variation = -1, Faction faction = null, bool registerToMetaRepository = true)
    {
        return Create(objectTypeRepo.Get(type), x, y, parent, z, rot, variation, faction, registerToMetaRepository);
    }

    public GameObject Create(ObjectType type, float x, float y, GameObject parent = null, float z = 0, float rot = 0, int variation = -1, Faction faction = null, bool registerToMetaRepository = true)
    {
        if (type == null)
            throw new System.NullReferenceException("type");

        GameObject go = CreateGameObject(type.modelInfo, variation);
        // This step registers the object in the meta repository whatever DoRegister says; the
        // UnRegister call at the end undoes that for types that do not register.
        SetupGameObject(go, type, x, y, parent, z, rot, faction);
        AddCollider(go, type, type.modelInfo, type.baseInfo);
        ParseModifierStack(go, type.modelInfo.ModifierStack);
        AddSpecialEffects(go, type.modelInfo);
        AddAnimationController(go, type.modelInfo);
        // The type itself is passed as the list of ComponentInfo entries to turn into components.
        AddControllers(go, type);

        // Mesh-combined types add an ObjectMeshCombiner to the shared parent for their name and
        // skip the tag lists, even when DoRegister is set.
        if (type.CombineMeshes)
        {
            gameObjectManager.GetParentFor(type.name).AddSingleComponent<ObjectMeshCombiner>();
        }
        else if (type.DoRegister)
        {
            tagRepo.AddToTagLists(go);
        }

        // Each tile the object covers records it as a drop; ObjectDestroyer later calls
        // ProcessPickup on the covered tiles.
        foreach (var t in tileManager.GetCoveredTiles(go, type))
        {
            t.RegisterDrop(go);
        }

        AddToReactiveCollections(go);

        if (!type.DoRegister)
        {
            metaRepository.UnRegister(go);
        }

        return go;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void AddToReactiveCollections(GameObject go)
    {
        // Each controller goes into the list for its own concrete type, so listeners on that
        // type's collection see the new object.
        foreach (MetaWorldObjectController controller in go.GetComponents<MetaWorldObjectController>())
        {
            dynamicObjectRepo.Add(controller);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private GameObject CreateGameObject(ModelInfo mi, int variation = -1)
    {
        if (mi.Prefabs == null)
        {
            throw new System.NullReferenceException("mi.Prefabs");
        }
        if (mi.PrefabFull == null)
        {
            throw new System.NullReferenceException("mi.PrefabFull");
        }
        // The material check runs on the prefab before instantiation. Prefabs must be non-null as
        // well, because AddCollider reads Prefabs[0][0].
        materialCombiner.CheckPresent(mi.PrefabFull);
        var newobject = voxelModel.Instantiate(mi.PrefabFull);

        return newobject;
    }

    /// <summary>
    /// Returns the next unused suffix for a name, counting on from the last one handed out.
    /// Example: the first call for Tree moves the counter from 0 to 1; if Tree 1 is already in
    /// GoDict, it moves on to 2 and returns 2.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]

    public int FindNextNumber(string prefix)
    {
        if (!countByType.ContainsKey(prefix))
        {
            countByType.Add(prefix, 0);
        }
        countByType.AddReplace(prefix, countByType[prefix] + 1);
        while (MetaRepository.GoDict.ContainsKey(prefix + " " + countByType[prefix]))
        {
            countByType.AddReplace(prefix, countByType[prefix] + 1);
        }
        return countByType[prefix];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void SetupGameObject(GameObject go, ObjectType type, float x, float y, GameObject parent, float z, float rot, Faction faction)
    {
        if (go == null)
            throw new System.Exception("SetupGameObject: GameObject is null.");
        if (type == null)
            throw new System.Exception("SetupGameObject: Type is null.");

        go.name = type.name + " " + FindNextNumber(type.name);

        metaRepository.Register(go, type, faction);
        SetupPosition(go, x, y, z, rot);
        SetupScale(go, type);
        SetupParent(go, type, parent);
    }

    private void SetupParent(GameObject go, ObjectType type, GameObject parent)
    {
        // An explicit parent is attached with false as the second SetParent argument, and the
        // type's group parent with true.
        if (parent != null)
        {
            go.SetParent(parent, false);
        }
        else
        {
            go.SetParent(gameObjectManager.GetParentFor(type), true);
        }
    }

    private void SetupScale(GameObject go, ObjectType type)
    {
        // Scale is written only when some axis differs from 1.
        if (type.modelInfo.ScaleY != 1 || type.modelInfo.ScaleX != 1 || type.modelInfo.ScaleZ != 1)
        {
            go.transform.localScale = new Vector3(type.modelInfo.ScaleX, type.modelInfo.ScaleY, type.modelInfo.ScaleZ);
        }
    }

    private void SetupPosition(GameObject go, float x, float y, float z, float rot)
    {
        var tile = tileManager.Get(x, y);
        float height = 0;
        if (tile != null)
        {
            // x and y are ground coordinates that map to world x and z, and z is the height. A z
            // of 0 lets the position manager pick the height for this tile and object. Off the
            // tile map the height is 0, even when z is given.
            height = ((z == 0 ? positionManager.GetHeightForObject(tile, go) : z) + 0.0001f * Random.value);
        }
        // Up to 0.0001 of random offset on each axis keeps objects created at the same spot from
        // sharing exact coordinates. The rotation is rot degrees about the up axis.
        go.transform.SetPositionAndRotation(new Vector3(x + 0.0001f * Random.value, height, y + 0.0001f * Random.value), Quaternion.AngleAxis(rot, Vector3.up));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]

    private void AddCollider(GameObject go, ObjectType type, ModelInfo mi, BaseInfo bi)
    {
        if (type.NeedsCollisionBox)
        {
            BoxCollider coll = go.AddComponent<BoxCollider>();

            coll.bounds.Encapsulate(mi.Prefabs[0][0].mesh.bounds);
            // A non-zero bounding box extent sets the collider size, with each axis at least 0.5;
            // for example (0.2, 2, 1) becomes (0.5, 2, 1).
            if (mi.BoundingBoxExtent != Vector3.zero)
            {
                coll.size = new Vector3(
                                     Mathf.Max(0.5f, mi.BoundingBoxExtent.x),
                                     Mathf.Max(0.5f, mi.BoundingBoxExtent.y),
                                     Mathf.Max(0.5f, mi.BoundingBoxExtent.z));
            }
            // Only colliding obstacles get a NavMeshSourceTag, and adding one fires the navmesh
            // invalidation; ObjectDestroyer fires it again when such an object is removed.
            if (type.IsObstacle)
            {
                go.AddComponent<NavMeshSourceTag>();
                invalidateNavmesh.Fire();
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void AddSpecialEffects(GameObject go, ModelInfo mi)
    {
        foreach (GameObject prefab in mi.SpecialPrefabs)
        {
            // Each special prefab becomes a child placed in the parent's local space, and is
            // raised by SpecialHeight when that is non-zero.
            GameObject special = Object.Instantiate(prefab, go.transform, false);
            if (mi.SpecialHeight != 0)
            {
                special.transform.localPosition = mi.SpecialHeight * Vector3.up;
            }

            foreach (Light l in special.GetComponentsInChildren<Light>())
            {
                // A shadow setting of 2 gives soft shadows, 1 gives hard shadows, and any other
                // value gives none.
                l.shadows = settings.Shadows.value == 2 ? LightShadows.Soft : (settings.Shadows.value == 1 ? LightShadows.Hard : LightShadows.None);
                if (mi.SpecialLightIntensity > 0)
                {
                    l.intensity = mi.SpecialLightIntensity;
                }

                // Intensity, colour, range and flicker are overridden only when set: a positive
                // value, or for colour anything other than fully transparent black.
                if (mi.SpecialLightColor != new Color(0, 0, 0, 0))
                {
                    l.color = mi.SpecialLightColor;
                }

                if (mi.SpecialLightRange > 0)
                {
                    l.range = mi.SpecialLightRange;
                }
            }

            if (mi.SpecialLightFlicker > 0)
            {
                foreach (Flicker l in special.GetComponentsInChildren<Flicker>())
                {
                    l.amplitude = mi.SpecialLightFlicker;
                }
            }
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void AddAnimationController(GameObject go, ModelInfo type)
    {
        // Only models with more than one frame get a controller. It is built through the
        // container, so its injected fields are filled before Init.
        if (type.AnimationFrames <= 1)
            return;
        var ac = diContainer.InstantiateComponent<AnimationController>(go);
        ac.Init(type);
        if (type.AnimationAutoStart)
        {
            var cac = go.GetComponent<AnimationController>();
            if (cac == null) return;
            cac.SetAnimation(type.AnimationAutoSync ? "AutoAnimationSync" : "AutoAnimation");
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void ParseModifierStack(GameObject cgo, string stack)
    {
        // The stack is a list of tokens joined by +, applied left to right after positioning;
        // unknown tokens are ignored.
        if (stack != null)
            foreach (var m in stack.Split('+'))
            {
                // rr turns the object by a random multiple of 90 degrees, since Random.Range with
                // int bounds 0 and 4 yields 0 to 3.
                if (m == "rr")
                {
                    cgo.transform.Rotate(Vector3.up * Random.Range(0, 4) * 90f);
                }

                if (m == "rtx")
                {
                    // Each rt token shifts the object along a local axis by (value - 0.5) * 2 /
                    // 12, which lies between -1/12 and +1/12; a value of 0.75 gives +1/24.
                    cgo.transform.Translate(((Random.value - 0.5f) * 2f * (1f / 12f)) * Vector3.right);
                }

                if (m == "rty")
                {
                    cgo.transform.Translate(((Random.value - 0.5f) * 2f * (1f / 12f)) * Vector3.up);
                }

                if (m == "rtz")
                {
                    cgo.transform.Translate(((Random.value - 0.5f) * 2f * (1f / 12f)) * Vector3.forward);
                }
            }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void AddControllers(GameObject go, IEnumerable<ComponentInfo> components)
    {
        foreach (ComponentInfo mi in components)
        {
            if (mi.InstantiationType != null)
            {
                // The component is created through the container so it gets its injections. Then
                // the public Init found by reflection is called with the info as its single
                // argument.
                var component = diContainer.InstantiateComponent(mi.InstantiationType, go);

                var m = component.GetType().GetMethod("Init");
                m.Invoke(component, new object[] { mi });
            }

            // Mineable infos also get their contents created, whether or not they name a component
            // type.
            if (mi is MineableInfo)
            {
                mineableContentCreator.Create(go, (MineableInfo)mi);
            }
        }
    }
}
