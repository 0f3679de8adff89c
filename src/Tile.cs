/*
 * Models one map cell at grid position x,y: its terrain info, zone, faction, visibility, and two
 * reactive lists of the GameObjects registered on it, split by object type flags. Drops go through
 * ProcessDrop, which hands the object to a ship on the tile if one is there and otherwise
 * reparents, registers and positions it. RegisterDrop then notifies the stockpile zone, the unlock
 * checker and OnDrop subscribers. ProcessPickup reverses this, firing OnPickup and the zone's
 * removal hook, then repositions the items left behind. Static predicates answer placement
 * questions for tile searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

public class Tile
{
    public int x;
    public int y;
    public int color;
    public ZoneCC zone;
    public TileInfo type;
    public Faction faction;
    /// <summary>
    /// While false, every object registered here is hidden through VisibilityUpdater; MakeVisible
    /// sets it.
    /// </summary>
    [UsedImplicitly]
    public bool visible;

    /// <summary>
    /// Filled by the container when the tile is created through diContainer.Instantiate, as the
    /// tile factories do.
    /// </summary>
    [Inject] [UsedImplicitly] private GameObjectManager gameObjectManager;
    [Inject] [UsedImplicitly] private UnlockChecker unlockChecker;
    [Inject] [UsedImplicitly] private Signal.ParticleEvent particleEvent;
    [Inject] [UsedImplicitly] private ObjectPositionManager positionManager;

    /// <summary>
    /// Holds each registered object whose type has AddedToStuffOnTile; the Free and zone checks
    /// count this list.
    /// </summary>
    public ReactiveCollection<GameObject> stuffOnTile = new ReactiveCollection<GameObject>();
    /// <summary>
    /// Holds each registered object whose type IsItem; an object can sit in both lists.
    /// </summary>
    public ReactiveCollection<GameObject> itemsOnTile = new ReactiveCollection<GameObject>();
    private Action<GameObject> OnDropAction;
    private Action<GameObject> OnPickupAction;

    /// <summary>
    /// Custom accessors swap the delegate with Interlocked.CompareExchange and retry until no other
    /// thread changed the field in between, so concurrent subscriptions do not drop handlers.
    /// </summary>
    public event Action<GameObject> OnDrop
    {
        add
        {
            Action<GameObject> action = OnDropAction;
            Action<GameObject> action2;
            do
            {
                action2 = action;
                // CompareExchange returns the value it found; if that differs from action2,
                // another writer got in first and the loop retries with the fresh value.
                action = Interlocked.CompareExchange(ref OnDropAction, (Action<GameObject>)Delegate.Combine(action2, value), action);
            } while (action != action2);
        }
        remove
        {
            Action<GameObject> action = OnDropAction;
            Action<GameObject> action2;
            do
            {
                action2 = action;
                action = Interlocked.CompareExchange(ref OnDropAction, (Action<GameObject>)Delegate.Remove(action2, value), action);
            } while (action != action2);
        }
    }

    /// <summary>
    /// A general zone fits only on a tile with nothing in stuffOnTile.
    /// </summary>
    internal bool CanPlaceZone()
    {
        return stuffOnTile.Count == 0;
    }

    internal bool CanPlaceStockpileZone()
    {
        // Passes when both lists are the same length, e.g. an empty tile (0 and 0) or one whose
        // every stuff entry is also an item.
        return stuffOnTile.Count == itemsOnTile.Count;
    }

    /// <summary>
    /// Uses the same lock-free pattern as OnDrop, over OnPickupAction.
    /// </summary>
    public event Action<GameObject> OnPickup
    {
        add
        {
            Action<GameObject> action = OnPickupAction;
            Action<GameObject> action2;
            do
            {
                action2 = action;
                action = Interlocked.CompareExchange(ref OnPickupAction, (Action<GameObject>)Delegate.Combine(action2, value), action);
            } while (action != action2);
        }
        remove
        {
            Action<GameObject> action = OnPickupAction;
            Action<GameObject> action2;
            do
            {
                action2 = action;
                action = Interlocked.CompareExchange(ref OnPickupAction, (Action<GameObject>)Delegate.Remove(action2, value), action);
            } while (action != action2);
        }
    }

    public override string ToString()
    {
        // Formats as "x,y", e.g. "4,7".
        return string.Empty + x + "," + y;
    }

    /// <summary>
    /// Maps grid x,y to world X,Z at height zero, so tile 4,7 becomes (4, 0, 7); a null tile logs
    /// an error and yields the origin instead of throwing.
    /// </summary>
    public static implicit operator Vector3(Tile t)
    {
        if (t == null) { Debug.LogError("Tile is null"); return Vector3.zero; }
        return new Vector3(t.x, 0, t.y);
    }

    /// <summary>
    /// The factories call this right after instantiating through the container and before storing
    /// the tile in the grid.
    /// </summary>
    public void Init(int _x, int _y, TileInfo _type)
    {
        x = _x;
        y = _y;
        type = _type;
    }

    /// <summary>
    /// A null object is ignored. When any object on the tile carries a ShipCC, the dropped object
    /// goes to that ship's cargo and is not registered on the tile.
    /// </summary>
    public void ProcessDrop(GameObject go, Vector3? exactPosition = null)
    {
        if (go == null)
        {
            return;
        }
        if (GetShip() != null)
        {
            GetShip().TryLoadCargo(go);
        }
        else
        {
            ProcessDropOnGround(go, exactPosition);
        }
    }

    /// <summary>
    /// The parent comes from the object's category when a manager is injected, otherwise the object
    /// moves to the scene root.
    /// </summary>
    private void ProcessDropOnGround(GameObject go, Vector3? exactPosition)
    {
        if (particleEvent != null)
        {
            particleEvent.Fire("DropParticleSystem", go);
        }

        if (gameObjectManager != null)
        {
            go.SetParent(gameObjectManager.GetParentFor(go));
        }
        else
        {
            go.SetParent(null);
        }

        // Registration comes before positioning, so the tile's lists already include the object
        // when UpdateHeightAndPosition runs.
        RegisterDrop(go);

        if (positionManager != null)
        {
            positionManager.UpdateHeightAndPosition(this, go, exactPosition);
        }
    }

    private ShipCC GetShip()
    {
        // Returns the ShipCC of the first non-null object in stuffOnTile that has one, or null
        // when none does.
        return stuffOnTile.NotNull().Select(s => s == null ? null : s.GetComponent<ShipCC>()).NotNull().FirstOrDefault();
    }

    /// <summary>
    /// Registers without reparenting or positioning. The steps run in order: list registration,
    /// stockpile notice, unlock check, OnDrop subscribers, then hiding if the tile is not visible.
    /// </summary>
    public void RegisterDrop(GameObject go)
    {
        Register(go);
        var stockpileZone = zone as StockpileZoneCC;
        if (stockpileZone != null)
        {
            stockpileZone.ProcessItemAdded(go);
        }
        // Only drops on player-faction tiles feed the unlock checker, which may unlock new build
        // options.
        if (faction == Faction.Player)
        {
            unlockChecker.RegisterType(go);
        }
        if (OnDropAction != null)
        {
            OnDropAction(go);
        }
        if (!visible)
        {
            VisibilityUpdater.MakeInvisible(go);
        }
    }

    /// <summary>
    /// Sets the flag first, so later drops are no longer hidden, then reveals everything already in
    /// stuffOnTile.
    /// </summary>
    public void MakeVisible()
    {
        visible = true;
        foreach (var go in stuffOnTile.NotNull())
        {
            VisibilityUpdater.MakeVisible(go);
        }
    }

    /// <summary>
    /// Removes the object from both lists, reparents it to the carrier when one is given, notifies
    /// OnPickup subscribers and the stockpile zone, then repositions what remains.
    /// </summary>
    public void ProcessPickup(GameObject go, GameObject carrier = null)
    {
        Unregister(go);
        if (carrier != null)
        {
            go.SetParent(carrier);
        }
        if (OnPickupAction != null)
        {
            OnPickupAction(go);
        }
        var stockpileZone = zone as StockpileZoneCC;
        if (stockpileZone != null)
        {
            stockpileZone.ProcessItemRemoved(go);
        }
        // Reaching either log means the object is still listed after Unregister, for instance
        // through a duplicate entry or a handler above that registered it again.
        if (itemsOnTile.Contains(go))
        {
            Debug.LogError(string.Format("ProcessPickup !itemsOnTile.Contains({0})", go));
        }
        if (stuffOnTile.Contains(go))
        {
            Debug.LogError(string.Format("ProcessPickup !stuffOnTile.Contains({0})", go));
        }
        RealignRemainingStack();
    }

    /// <summary>
    /// Asks the position manager to place every remaining item again after one has been taken away.
    /// </summary>
    private void RealignRemainingStack()
    {
        foreach (var item in itemsOnTile.NotNull())
        {
            positionManager.UpdateHeightAndPosition(this, item, null);
        }
    }

    /// <summary>
    /// Objects the tile does not hold are ignored; Remove drops only the first matching entry.
    /// </summary>
    public void Unregister(GameObject go)
    {
        if (stuffOnTile.Contains(go))
        {
            stuffOnTile.Remove(go);
        }
        if (itemsOnTile.Contains(go))
        {
            itemsOnTile.Remove(go);
        }
    }

    /// <summary>
    /// Sorts the object into stuffOnTile, itemsOnTile or both by its ObjectType flags. A duplicate
    /// logs an error but is not added a second time, since every Add is guarded by Contains.
    /// </summary>
    internal void Register(GameObject go)
    {
        if (stuffOnTile.Contains(go))
        {
            Debug.LogError(string.Format("!stuffOnTile.Contains({0},{1}-{2})", go, x, y));
        }
        var type = go.GetObjectType();
        if (itemsOnTile.Contains(go))
        {
            Debug.LogError(string.Format("!itemsOnTile.Contains({0},{1}-{2})", go, x, y));
        }
        if (type.AddedToStuffOnTile && !stuffOnTile.Contains(go))
        {
            stuffOnTile.Add(go);
        }
        if (type.IsItem && !itemsOnTile.Contains(go))
        {
            itemsOnTile.Add(go);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool InRangeOf10<T>(T c) where T : MonoBehaviour
    {
        // True only when Dist2 to the component is strictly below 100; a value of exactly 100 is
        // out of range.
        return Dist2(c) < 100;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float Dist2(MonoBehaviour c) { return c.Dist2(x, y); }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal GameObject GetPlant()
    {
        // Returns the first non-null object on the tile with a PlantCC, or null.
        return stuffOnTile.NotNull().FirstOrDefault(ExtGameObject.HasComponent<PlantCC>);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal bool IsTilled()
    {
        return stuffOnTile.NotNull().Any(s => s.GetObjectType().IsFarmLand);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal bool CanTillAndPlant()
    {
        // True when every object on the tile is farmland, and also for an empty tile, since Any
        // over no elements is false.
        return !stuffOnTile.NotNull().Any(s => !s.GetObjectType().IsFarmLand);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsOnNavMesh(Tile t)
    {
        UnityEngine.AI.NavMeshHit hit;
        // The tile converts to a world point through the implicit Vector3 operator; the NavMesh is
        // sampled within 0.5 units using area mask 1, which selects only the first area.
        return UnityEngine.AI.NavMesh.SamplePosition(t, out hit, 0.5f, 1);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool Free(Tile tile)
    {
        // Only stuffOnTile counts here; itemsOnTile is not consulted.
        return tile.stuffOnTile.Count == 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool FreeOfItems(Tile tile)
    {
        return tile.itemsOnTile.Count() == 0;
    }

    /// <summary>
    /// An empty tile accepts anything. Otherwise the first item fixes the stack type: another type
    /// is refused, and the same type fits while the count stays below its StackCount, or 1 without
    /// item info. For example, 4 of a type with StackCount 5 accept one more, and 5 do not.
    /// </summary>
    [UsedImplicitly]
    public bool CanTakeOneMoreOf(ObjectType type)
    {
        if (!FreeOfItems(this))
        {
            if (itemsOnTile.NotNull().Count() > 0 && itemsOnTile.NotNull().First().GetObjectType() == type)
            {
                return itemsOnTile.NotNull().Count() < (type.itemInfo?.StackCount ?? 1);
            }
            return false;
        }
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsFreeSolidUnreservedTile(Tile t)
    {
        // Requires an empty stuffOnTile; the FreeOfItems variant below only requires no items, so
        // non-item stuff does not block it.
        return t.Available() && Tile.Free(t) && t.type.BuildableGround;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsWalkable(Tile t)
    {
        // Unlike the other static predicates, this one tolerates a null tile and returns false for
        // it.
        return t != null && t.type.Walkable;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsFreeOfItemsSolidUnreservedTile(Tile t)
    {
        return t.Available() && Tile.FreeOfItems(t) && t.type.BuildableGround;
    }
}
