/*
 * Models one node of an overhead conveyor network. Each node rebuilds its list of adjacent nodes
 * one frame after start and whenever the node count changes, and it refreshes its model and
 * rotation through a four-way look processor the same way. Stations also check every second for
 * items on their own tile. Each item is handed to the network's cart for delivery to an empty,
 * available linked station. Linked stations are saved as strings and rebuilt after
 * deserialization.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class OverheadConveyorCC : BuildingCC<OverheadConveyorInfo>, GraphNode<OverheadConveyorCC>, ISerializationCallbackReceiver, IArrowCreator {

    [Inject] private OverheadConveyorNetworkManager networkManager;

    public List<OverheadConveyorCC> connectedNodes = new List<OverheadConveyorCC>();
    public List<OverheadConveyorCC> linkedStations = new List<OverheadConveyorCC>();

    [Inject] private ReactiveCollection<OverheadConveyorCC> nodes;
    [Inject] private ReactiveCollection<OverheadConveyorCartCC> carts;

    [Inject] private FourWayLookProcessorOC lookProcessor;
    [Inject] private ModelInfo modelInfo;

    [Inject] private Signal.EverySecond everySecond;

    public Tile tile;

    [SerializeField] private List<string> _linkedStations;

    public List<GraphNode<OverheadConveyorCC>> Network { get => networkManager.GetNetwork(this); }

    /// <summary>
    /// Single requires exactly one cart whose conveyor lies in this node's network, and throws
    /// otherwise.
    /// </summary>
    public OverheadConveyorCartCC Cart { get => carts.Single(c => Network.Contains(c.Conveyor)); }

    [Inject]
    void Init() {
        tile = tileManager.Get(this, 0, 0);
    }

    void Start() {
        // SampleFrame(1) merges several count changes within one frame into a single rescan.
        nodes.ObserveCountChanged().SampleFrame(1).SubscribeVoid(UpdateConnections).AddTo(this);
        if (type.Station) {
            everySecond.AsObservable.SubscribeVoid(CheckForJobs).AddTo(this);
        }

        // Handles the starting state, since count changes fire only on later additions or
        // removals.
        Observable.TimerFrame(1).SubscribeVoid(UpdateConnections);

        nodes.ObserveCountChanged().SampleFrame(1).SubscribeVoid(UpdateModel).AddTo(this);

        Observable.TimerFrame(1).SubscribeVoid(UpdateModel);
    }

    private void UpdateModel() {
        var look = lookProcessor.GetLook(this);
        // The look's var picks the prefab variant, whose last frame is applied with the look's
        // rotation.
        var template = modelInfo.Prefabs[look.var].Last();
        gameObject.transform.localRotation = Quaternion.Euler(0, look.rot, 0);
        voxelModel.Apply(template);
    }

    private void UpdateConnections() {
        connectedNodes.Clear();
        // Connected nodes are the live nodes, other than this one, whose Dist2 to this one is at
        // most 1.1.
        connectedNodes.AddRange(nodes.Where(n => n != null
                                                && n.gameObject != null
                                                && n.Dist2(this) <= 1.1f
                                                && n != this));
    }

    private void CheckForJobs()
    {
        var objs = tile.itemsOnTile.NotNull().AvailableElements();
        foreach (var o in objs)
        {
            foreach (var s in linkedStations.NotNull().Where(s => s.tile.itemsOnTile.Count() == 0 && s.Available()))
            {
                // Only one job is assigned at a time. Once the cart has a job, remaining pairs
                // wait for the next second.
                if (Cart.job == null) Cart.SetJob(o, this, s);
            }
        }
    }

    public void OnCreateArrows(ArrowManager am) {
        foreach (var s in linkedStations) {
            am.CreateArrow(gameObject.transform, transform.position + Vector3.up * 1.75f, s.transform.position + Vector3.up * 1.75f, am.cStockpileConnection);
        }
    }

    public IEnumerable<GraphNode<OverheadConveyorCC>> GetConnectedNodes() {
        return connectedNodes;
    }

    public void OnBeforeSerialize() {
        SerializationUtil.MonoBehaviourListToString(linkedStations, ref _linkedStations);
    }

    public void OnAfterDeserialize() {
        // Name lookup is deferred, since Unity's deserialization callback is not the place to look
        // up other scene objects.
        DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
    }

    private void OnDelayedDeserialize() {
        SerializationUtil.StringToMonoBehaviourList(_linkedStations, ref linkedStations);
    }

}
