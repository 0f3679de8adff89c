/*
 * Binds two singletons over the injected collection of overhead conveyors. One splits the
 * collection into connected networks, and the other hands it to the four-way look processor.
 */
using System.Collections.Generic;
using UniRx;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class OverheadConveyorNetworkManager : GraphNetworkManager<OverheadConveyorCC>
{
    [Inject]
    ReactiveCollection<OverheadConveyorCC> nodes;

    public List<List<GraphNode<OverheadConveyorCC>>> GetNetworks()
    {
        return GetNetworks(nodes);
    }
}


[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class FourWayLookProcessorOC : FourWayLookProcessor<OverheadConveyorCC>
{
    [Inject]
    ReactiveCollection<OverheadConveyorCC> ocs;

    public override IEnumerable<OverheadConveyorCC> GetCollection()
    {
        return ocs;
    }
}
