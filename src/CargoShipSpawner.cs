/*
 * Creates one supplying ship per support island of the map and ticks their timers every frame.
 * When a ship reaches Waiting and the first harbour in the shared collection is free, the spawner
 * claims that harbour for it and sends it in.
 */
using UnityEngine;
using UniRx;
using Zenject;
using System.Collections.Generic;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, scene: Bind.SceneMain)]
public class CargoShipSpawner : MonoBehaviour {
    public List<SupplyingShip> supplyingShips = new List<SupplyingShip>();

    [Inject]
    ReactiveCollection<HarbourCC> harbours;
    [Inject]
    DiContainer DiContainer;
    [Inject]
    MapInfo mapInfo;
    [Inject]
    ObjectTypeRepo objectTypeRepo;

    void Start() {
        foreach (var s in mapInfo.CIs<SupportIslandInfo>()) {
            SupplyingShip ship = DiContainer.Instantiate<SupplyingShip>();
            ship.OriginIsland = s.IslandName;
            ship.loadTime = s.TimeToLoad;
            ship.travelTime = s.TimeToTravel;
            ship.shipState = SupplyingShip.ShipState.Load;
            ship.timeLeft = s.TimeToLoad;
            foreach (string name in s.Goods) {
                // Any lookup failure is logged and that good is skipped, so the ship sails with
                // the remaining goods.
                try {
                    ship.goods.Add(objectTypeRepo.Get(name));
                } catch (System.Exception) {

                    Debug.Log($"Type {name} not found.");
                }
            }
            supplyingShips.Add(ship);
        }
    }

    void Update() {
        foreach (var supplyingShip in supplyingShips) {
            supplyingShip.Update();

            if (supplyingShip.shipState == SupplyingShip.ShipState.Waiting && harbours.Count > 0) {
                HarbourCC h = harbours[0];
                // currentShip is set before ApproachHarbour, so later waiting ships in this same
                // loop see the harbour as taken.
                if (h.currentShip == null) {
                    h.currentShip = supplyingShip;
                    supplyingShip.ApproachHarbour(h);
                }
            }
        }
    }

}
