/*
 * A conveyor belt carries at most one item along its rotated Direction and hands it to the belt on
 * the tile ahead. In Start each belt hooks its tile's drop and pickup events and asks every belt
 * to relink its neighbours. It picks a model variant from the look processor and refreshes it
 * after the shared belt collection changes size. Each Update does one of three things, in priority
 * order: advance the carried item, offer it on the tile, or pull a loose item lying there. A
 * moving item is unregistered from the tile and reserved by the belt; an offered item is
 * registered on the tile and freed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Vexe.Runtime.Extensions;

/// <summary>
/// Supplies the injected belt collection as the set the generic look processor examines.
/// </summary>
[Bind]
public class TwoWayLookProcessorCB : TwoWayLookProcessor<ConveyorBeltCC>
{
    [Zenject.Inject]
    private ReactiveCollection<ConveyorBeltCC> belts;

    public override IEnumerable<ConveyorBeltCC> GetCollection()
    {
        return belts;
    }
}

[System.Serializable]
public partial class ConveyorBeltCC : BuildingCC<ConveyorBeltInfo>, ISerializationCallbackReceiver
{
    [Zenject.Inject]
    private   TwoWayLookProcessorCB      lookProcessor;
    [Zenject.Inject]
    private   ModelInfo                  modelInfo;
    [Zenject.Inject]
    private   ReactiveCollection<ConveyorBeltCC> belts;

    internal  ObjectTypeFilter           objectTypeFilter = new ObjectTypeFilter();
    /// <summary>
    /// Inserters that have asked for this belt's next item. While any are listed, CanTransport is
    /// false and CanProvide is true, so the item stops and stays on offer.
    /// </summary>
    public List<InserterCC>              reservingInserters = new List<InserterCC>();

    public Tile                          tile;
    public ConveyorBeltCC                nextBelt;
    public ConveyorBeltCC                previousBelt;
    public GameObject                    objectOnBelt;
    public GameObject                    conveyorEffect;

    /// <summary>
    /// Fraction of the one-tile trip done: 0 after Load, with the hand-off at 1 or more. It grows
    /// by Time.deltaTime * Speed each frame, so at the default Speed of 1/3 a trip takes three
    /// seconds.
    /// </summary>
    public float                         transportprogress;

    /// <summary>
    /// True while the item is listed on the tile and free. False while the belt holds it reserved
    /// for moving.
    /// </summary>
    public bool objectRegisteredToTile;

    /// <summary>
    /// Removes the handlers added in Start so the tile stops calling this belt once it is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        tile.OnDrop -= ProcessDrop;
        tile.OnPickup -= ProcessPickup;
    }

    /// <summary>
    /// An inserter is added only once, so a single UnreserveNextPickup removes it.
    /// </summary>
    internal void ReserveNextPickup(InserterCC inserterCC)
    {
        if (!reservingInserters.Contains(inserterCC))
        {
            reservingInserters.Add(inserterCC);
        }
    }

    internal void UnreserveNextPickup(InserterCC inserterCC)
    {
        reservingInserters.Remove(inserterCC);
    }

    /// <summary>
    /// Clears nextBelt, then links to the belt whose tile lies one step along the rotated Direction
    /// and sets that belt's previousBelt to this one. This belt's own previousBelt is set only by
    /// other belts running this method.
    /// </summary>
    void CheckConnections()
    {
        nextBelt = null;
        foreach (var belt in belts)
        {
            if (tileManager.Get(gameObject, gameObject.transform.rotation * type.Direction) == belt.tile)
            {
                nextBelt = belt;
                belt.previousBelt = this;
            }

        }
    }

    public void Start()
    {
        tile = tileManager.Get(gameObject);
        tile.OnDrop += ProcessDrop;
        tile.OnPickup += ProcessPickup;

        // Every belt relinks, so belts placed earlier that point at this tile now find it as their
        // nextBelt.
        foreach (var belt in belts)
        {
            belt.CheckConnections();
        }
        conveyorEffect = GameObject.Instantiate(Resources.Load<GameObject>("effects/ConveyorBeltStraight/ConveyorBeltStraight"));
        conveyorEffect.SetParent(gameObject, true);
        conveyorEffect.transform.localRotation = Quaternion.identity;

        // Count changes are sampled once per frame, so several belts added in one frame cause a
        // single model update. AddTo ends the subscription with this component.
        belts.ObserveCountChanged().SampleFrame(1).SubscribeVoid(UpdateModel).AddTo(this);

        UpdateModel();
    }

    private void UpdateModel()
    {
        // look.var indexes the model prefabs and sets the effect layout. 0 hides it; 1 and 2
        // shrink it to 0.75 length and shift it by -0.125 or +0.125 along z; 3 uses the full tile.
        var look = lookProcessor.GetLook(this);
        voxelModel.Apply(modelInfo.Prefabs[look.var].Last());
        switch (look.var)
        {
            case 0:
                conveyorEffect.SetActive(false);
                break;
            case 1:
                conveyorEffect.transform.localScale = new Vector3(1f, 1f, 0.75f);
                conveyorEffect.transform.localPosition = new Vector3(0, 0, -0.25f/2f);
                conveyorEffect.SetActive(true);
                break;
            case 2:
                conveyorEffect.transform.localScale = new Vector3(1f, 1f, 0.75f);
                conveyorEffect.transform.localPosition = new Vector3(0, 0, +0.25f/2f);
                conveyorEffect.SetActive(true);
                break;
            case 3:
                conveyorEffect.transform.localScale = Vector3.one;
                conveyorEffect.transform.localPosition = Vector3.zero;
                conveyorEffect.SetActive(true);
                break;
        }

    }

    /// <summary>
    /// True when a next belt exists, carries nothing, and its tile is either available or reserved
    /// by that same belt.
    /// </summary>
    public bool CouldMoveAnItemForward()
    {
        return (nextBelt != null &&
         nextBelt.objectOnBelt == null &&
         (
             nextBelt.tile.Available() ||
             (nextBelt.tile.ReservedBy() as ConveyorBeltCC) == nextBelt
         ));
    }

    /// <summary>
    /// Moves only an unfinished item that is free or held by a belt, with room ahead and no
    /// inserter waiting for it.
    /// </summary>
    public bool CanTransport()
    {
        return objectOnBelt != null &&
               transportprogress < 1 &&
               (
                   objectOnBelt.Available() ||
                   objectOnBelt.ReservedBy() is ConveyorBeltCC
               ) &&
               CouldMoveAnItemForward() &&
               reservingInserters.Count() == 0;
    }

    /// <summary>
    /// Reached only when transport is impossible. The item is offered at the end of a line, when
    /// items already lie on the next tile, or when an inserter has reserved it.
    /// </summary>
    public bool CanProvide()
    {
        return objectOnBelt != null &&
               (
                   nextBelt == null ||
                   tileManager.Get(nextBelt).itemsOnTile.Count > 0 ||
                   reservingInserters.Count() > 0
               );
    }

    void DoTransport()
    {

        // The next tile is reserved on every frame of the trip, so nothing else claims it before
        // the hand-off.
        nextBelt.Reserve(nextBelt.tile);

        objectOnBelt.transform.position +=
                gameObject.transform.rotation * type.Direction * Time.deltaTime * type.Speed;

        transportprogress += Time.deltaTime * type.Speed;
        // Overshoot is corrected by (1 - progress), which is negative. For example, progress 1.02
        // moves the item back 0.02 along the direction, so the total displacement is exactly one
        // Direction.
        if (transportprogress >= 1)
        {
            objectOnBelt.transform.position +=
                    gameObject.transform.rotation * type.Direction * (1 - transportprogress);

            ProcessEndOfBelt();
        }
    }

    /// <summary>
    /// Frees the item and this tile and removes the item from the tile list. Load on the next belt
    /// then takes ownership and resets progress there to 0.
    /// </summary>
    void ProcessEndOfBelt()
    {
        ExtGameObject.Free(this, objectOnBelt, tile);
        tile.Unregister(objectOnBelt);
        nextBelt.Load(objectOnBelt);
        objectOnBelt = null;
    }

    /// <summary>
    /// Only one branch runs per frame. An empty belt pulls a loose item from its own tile only when
    /// that item could move on.
    /// </summary>
    private void Update()
    {
        if (CanTransport())
        {
            UnregisterItemOnCurrentTile();
            DoTransport();
        }
        else if (CanProvide())
        {
            RegisterItemOnCurrentTile();
        }
        else if (objectOnBelt == null && CouldMoveAnItemForward())
        {
            GameObject firstItem = tileManager.Get(this).itemsOnTile.FirstOrDefault();
            if (firstItem != null)
            {
                Load(firstItem);
            }
        }
    }

    /// <summary>
    /// Switches the item from listed-on-tile to reserved-by-belt just before it starts moving.
    /// </summary>
    private void UnregisterItemOnCurrentTile()
    {
        if (objectOnBelt != null && objectRegisteredToTile)
        {
            tile.Unregister(objectOnBelt);
            objectRegisteredToTile = false;
            this.Reserve(objectOnBelt, tile);
        }
    }

    /// <summary>
    /// The item is registered on the tile it currently lies on, which tileManager looks up from its
    /// position, not on this belt's tile field. Freeing the belt's hold then lets others take it.
    /// </summary>
    private void RegisterItemOnCurrentTile()
    {
        if (objectOnBelt != null && objectRegisteredToTile == false)
        {
            var tile = tileManager.Get(objectOnBelt);
            tile?.Register(objectOnBelt);
            objectRegisteredToTile = true;
            this.Free(objectOnBelt);
        }
    }

    /// <summary>
    /// Removes the object from whatever tile holds it, then reserves it with this belt's tile and
    /// restarts progress. Because the item starts unregistered, the next Update either moves it or
    /// registers it.
    /// </summary>
    internal void Load(GameObject loadGo)
    {
        var loadGoTile = tileManager.Get(loadGo);
        loadGoTile?.ProcessPickup(loadGo);
        objectOnBelt = loadGo;
        this.Reserve(objectOnBelt, tile);
        objectRegisteredToTile = false;
        transportprogress = 0;
    }

    /// <summary>
    /// Non-items are ignored. Every belt on the dropped object's tile loads it.
    /// </summary>
    internal void ProcessDrop(GameObject go)
    {
        if (!go.IsItem())
        {
            return;
        }

        foreach (var conveyorBelt in belts.Where(c => tileManager.Get(go) == tileManager.Get(c)))
        {
            conveyorBelt.Load(go);
        }
    }

    /// <summary>
    /// Clears objectOnBelt on each belt of the object's tile that carries exactly this object.
    /// </summary>
    internal void ProcessPickup(GameObject go)
    {
        if (!go.IsItem())
        {
            return;
        }

        foreach (var conveyorBelt in belts.Where(c => tileManager.Get(go) == tileManager.Get(c)))
        {
            if (conveyorBelt.objectOnBelt == go)
            {
                conveyorBelt.objectOnBelt = null;
            }
        }
    }
}
