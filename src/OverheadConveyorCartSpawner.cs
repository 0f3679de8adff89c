/*
 * Keeps one cart on each conveyor network. Changes in the conveyor count are sampled and delayed
 * by two frames, then trigger Check. Check first destroys carts that stand on no conveyor. It then
 * removes extra carts on each network and spawns a cart where a network has none.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class OverheadConveyorCartSpawner
{
    [Inject]
    OverheadConveyorNetworkManager networkManager;

    [Inject]
    ReactiveCollection<OverheadConveyorCC> conveyors;

    [Inject]
    ReactiveCollection<OverheadConveyorCartCC> carts;

    [Inject]
    ObjectDestroyer objectDestroyer;

    [Inject]
    ObjectFactory objectFactory;

    [Inject]
    ObjectTypeRepo typeRepo;

    [Inject]
    private void Init()
    {
        conveyors.ObserveCountChanged().SampleFrame(2).DelayFrame(2).SubscribeVoid(Check);
    }

    void Check()
    {
        ClearInvalidlyPlacedCarts();
        CheckCartsForNetworks();
    }

    void ClearInvalidlyPlacedCarts()
    {
        var faultyList = carts.Where(c => c.Conveyor == null);
        if(faultyList.Count() > 0)
        {
            Debug.Log("Clearing invalid cart");
            objectDestroyer.Destroy(faultyList);
        }
    }
    
    void CheckCartsForNetworks()
    {
        var networks = networkManager.GetNetworks();
        foreach(var network in networks)
        {
            var cartsInNetwork = carts.Where(c => network.Contains(c.Conveyor));
            // cartsInNetwork is a lazy query that is read again on each Count, so the loop ends
            // only as destroyed carts leave carts; the first cart found is the one kept.
            while (cartsInNetwork.Count() > 1)
            {
                Debug.Log("Clearing duplicate cart");
                objectDestroyer.Destroy(cartsInNetwork.ElementAt(1).hook);
                objectDestroyer.Destroy(cartsInNetwork.ElementAt(1).gameObject);
            }
            if(cartsInNetwork.Count() == 0)
            {
                CreateNewCart(network);
            }
        }
    }

    void CreateNewCart(List<GraphNode<OverheadConveyorCC>> network)
    {
        // The new cart is created on the network's first node, using the cart prefab named by that
        // conveyor's type.
        var oc = (OverheadConveyorCC)network.ElementAt(0);
        var type = typeRepo.Get(oc.type.CartPrefab);
        Debug.Log("Spawn new cart");
        objectFactory.Create(type, oc.gameObject);
    }
}
