/*
 * Models one supply route as a timer-driven state machine that the spawner ticks. A ship loads,
 * travels, then waits until the spawner gives it a harbour. ApproachHarbour spawns a cargo ship
 * carrying its goods. The approach, unload and leave states then follow that cargo ship's mode
 * until the reference is null, after which the ship travels home and loads again.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class SupplyingShip {

    public float timeLeft;
    public ShipState shipState;

    public List<ObjectType> goods = new List<ObjectType>();

    public float travelTime = 10.0f;
    public float loadTime = 5.0f;
    public string OriginIsland = "Test";

    public CargoShipCC cargoShip;

    [Inject]
    ObjectTypeRepo objectTypeRepo;
    [Inject]
    ObjectFactory objectFactory;

    public enum ShipState { MovingHome, Load, Unload, Waiting, MovingToIsland, ApproachingHarbor, LeavingHarbor}

    public void Update() {

        timeLeft -= Time.deltaTime;

        // timeLeft keeps falling below zero in later states, so once the timer has run out the
        // harbour states are checked every frame.
        if(timeLeft <= 0f) {

            switch (shipState) {

                case ShipState.MovingHome:
                    shipState = ShipState.Load;
                    timeLeft = loadTime;
                    break;

                case ShipState.Load:
                    shipState = ShipState.MovingToIsland;
                    timeLeft = travelTime;
                    break;

                case ShipState.MovingToIsland:
                    // Waiting has no case, so the ship stays here until the spawner calls
                    // ApproachHarbour.
                    shipState = ShipState.Waiting;
                    break;

                case ShipState.Unload:
                case ShipState.ApproachingHarbor:
                case ShipState.LeavingHarbor:

                    // A null cargoShip starts the trip home, which takes travelTime.
                    if (cargoShip == null) {
                        shipState = ShipState.MovingHome;
                        timeLeft = travelTime;
                    } else if (cargoShip.currentMode == CargoShipCC.ShipMode.UNLOAD){
                        shipState = ShipState.Unload;

                    } else if(cargoShip.currentMode == CargoShipCC.ShipMode.LEAVEHARBOUR) {
                        shipState = ShipState.LeavingHarbor;
                    }

                    break;
            }

        }


    }

    internal void ApproachHarbour(HarbourCC harbour) {
        cargoShip = objectFactory.Create("CargoShip").GetComponent<CargoShipCC>();
        foreach (var type in goods) {
            cargoShip.Load(type);
        }
        cargoShip.harbour = harbour;
        // The harbour stays taken by this ship until its cargo ship leaves the map.
        shipState = ShipState.ApproachingHarbor;
    }

}
