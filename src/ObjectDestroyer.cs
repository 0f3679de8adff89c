/*
 * Tears down world objects by undoing what the factory set up: tag lists, tile drops, reactive
 * collections and the meta registry. At injection it subscribes DestroyAll to the clear-world
 * request. After each destruction it fires the actor-died and navmesh signals when the object
 * carried ActorCC or NavMeshSourceTag.
 */
using UniRx;
using UnityEngine;
using Zenject;
using UnityEngine.AI;
using System.Linq;
using System.Collections.Generic;

[Bind]
public class ObjectDestroyer
{
    [Inject]
    private TileManager tileManager;
    [Inject]
    private TagRepo tagRepo;
    [Inject]
    private DynamicObjectRepo dynamicObjectRepo;
    [Inject]
    private MetaRepositoryRegistrationService metaRepository;

    [Inject]
    private Signal.ClearWorldRequest clearWorld;
    [Inject]
    private Signal.InvalidateNavmesh invalidateNavmesh;
    [Inject]
    private Signal.ActorDied actorDied;

    public ObjectDestroyer()
    {

    }

    [Inject]
    void Init()
    {
        clearWorld.AsObservable.SubscribeVoid(DestroyAll);
    }

    public void Destroy(IEnumerable<MonoBehaviour> list)
    {
        list.ForEach(e => Destroy(e.gameObject));
    }

    public void Destroy(IEnumerable<GameObject> list)
    {
        list.ForEach(Destroy);
    }

    public void Destroy(GameObject a)
    {
        if (a == null) return;
        // Both flags are read before anything is destroyed. The matching signals fire at the end,
        // even for an object without meta.
        bool psfound = a.HasComponent<NavMeshSourceTag>();
        bool ccfound = a.HasComponent<ActorCC>();

        if (a.Meta() != null)
        {
            tagRepo.RemoveFromTagLists(a);
            foreach (var t in tileManager.GetCoveredTiles(a))
            {
                if (t == null) continue;
                t.ProcessPickup(a);
            }

            // Coroutines on every behaviour are stopped in a pass of their own, before any
            // behaviour is removed from the repository or destroyed.
            foreach (var m in a.GetComponents<MonoBehaviour>())
            {
                m.StopAllCoroutines();
            }
            foreach (var m in a.GetComponents<MonoBehaviour>())
            {
                // Remove ignores a behaviour whose runtime type has no list, or which its list
                // does not contain.
                dynamicObjectRepo.Remove(m);
            }

            foreach (var m in a.GetComponents<MonoBehaviour>())
            {
                GameObject.Destroy(m);
            }

            metaRepository.UnRegister(a);
            GameObject.Destroy(a);
        }
        else
        {
            Debug.LogError("Trying to destroy object without meta " + a.name);
        }

        if (ccfound)
        {
            actorDied.Fire();
        }

        if (psfound)
        {
            invalidateNavmesh.Fire();
        }
    }

    private void DestroyAll()
    {
        // The loop runs over a copy of the keys, so changes to the dictionary while objects are
        // being destroyed do not affect it.
        var list = MetaRepository.Dict.Keys.ToList();
        foreach (var o in list)
        {
            Destroy(o);
        }
        // Reservations and blocks held by or on the destroyed objects go with them.
        ReservedResources.Clear();
    }
}
