/*
 * Moves the player's actors on and off the ship. Boarding turns an actor into a serialized record
 * and destroys its object. Unloading rebuilds each record, sends that actor to a random buildable
 * tile near the ship, and then empties the list. LoadAll only queues the walk to the ship.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[System.Serializable]
[Bind(Bind.From.New, Bind.As.Single, true)]
public class PassengerHold {

    public List<SerializableWorldObject> content = new List<SerializableWorldObject>();

    [Inject]
    TileManager tileManager;
    [Inject]
    ObjectDestroyer objectDestroyer;
    [Inject]
    DiContainer diContainer;
    [Inject]
    Signal.ShipCargoChanged shipCargoEvent;
    [Inject]
    Actions.Task.Pool taskPool;

    public void Load(GameObject p) {
        content.Add(SerializableWorldObject.FromWorld(p));
        objectDestroyer.Destroy(p);
        shipCargoEvent.Fire();
    }

    public void UnloadAll() {
        foreach (SerializableWorldObject passenger in content) {
            // Each record is injected before DeserializeBase, so it has its dependencies while
            // rebuilding the object.
            diContainer.Inject(passenger);
            var go = passenger.DeserializeBase();
            var a = go.GetComponent<ActorCC>();
            // Searches around ShipCC.instance for a tile with BuildableGround, passing 10 to the
            // search, so instance must already be set.
            var tile = tileManager.RandomTileAroundWhere(ShipCC.instance.gameObject, t => t.type.BuildableGround, 10);
            a.workSystem.QueueTask(taskPool.Spawn().Init(diContainer.Instantiate<Actions.Goto>().Init(tile, true)));
            a.ResetWorkSystem();
        }
        content.Clear();
        shipCargoEvent.Fire();
    }

    public void LoadAll() {
        // Queues every player actor to walk to the ship and board; boarding calls Load later, so
        // passengers already held stay aboard.
        foreach (ActorCC a in Faction.Player.All) {
            a.workSystem.QueueTask(taskPool.Spawn().Init(diContainer.Instantiate<Actions.Goto>().Init(ShipCC.instance.gameObject, true), diContainer.Instantiate<Actions.Board>()));
            a.ResetWorkSystem();
        }

        shipCargoEvent.Fire();
    }

}
