/*
 * A player ship building that owns the cargo and passenger holds and publishes itself through a
 * static instance. Starting cargo is loaded at injection. Items are loaded while the total load is
 * under CargoCapacity. They are unloaded one unit at a time into a new object, which is handed to
 * an actor along with a transport task. The ship also draws arrows to its linked output
 * stockpiles.
 */
using UnityEngine;
using Zenject;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShipInfo : BuildingInfo {
    public int CargoCapacity = 500;

    public override Type InstantiationType {
        get { return typeof(ShipCC); }
    }
}

[Serializable]
public class ShipCC : BuildingCC<ShipInfo>, IArrowCreator, ISerializationCallbackReceiver {
    public StockpileCollection outputStockpiles;
    public static ShipCC instance;

    [Inject]
    public PassengerHold passengerHold;
    [Inject]
    public CargoHold cargoHold;
    [Inject]
    ObjectFactory objectFactory;
    [Inject]
    ObjectDestroyer objectDestroyer;
    [Inject]
    TransportJobFactory transportJobFactory;
    [Inject]
    PlayerSettings playerSettings;
    [Inject]
    Signal.ArrowUpdateRequest arrowUpdateRequest;

    [Inject]
    void Init(GlobalInfo globalInfo, DiContainer diContainer) {
        // Set here and again after deserialization, because PassengerHold reaches the ship only
        // through this static field.
        instance = this;
        foreach (ObjectType t in globalInfo.GetCargo()) {
            cargoHold.Get(t).AddUnit();
        }
        outputStockpiles = diContainer.Instantiate<StockpileCollection>();
    }

    public void ToggleOutputStockpile(StockpileZoneCC t) {
        ExtCollections.Toggle(outputStockpiles, t);
        arrowUpdateRequest.Fire();
    }

    public void TryLoadCargo(GameObject objectToLoad) {
        // The check uses the load before adding. When the ship is full, the object is neither
        // loaded nor destroyed.
        if (cargoHold.GetTotalLoad() < type.CargoCapacity) {
            cargoHold.LoadItemOrDisassembleBuilding(objectToLoad);
            StartCoroutine(HitAnimation());
            objectDestroyer.Destroy(objectToLoad);
        }
    }
    public Actions.Task TryUnloadCargo(GameObject actor, ObjectType type) {
        // Returns null for missing arguments or when that storage has no units, so the caller gets
        // no task.
        if (actor == null || type == null) return null;
        if (cargoHold.Get(type).TryExecuteUnload()) {
            var go = objectFactory.Create(type, gameObject);
            if (playerSettings.HitAnimations) {
                StartCoroutine(HitAnimation());
            }
            actor.GetComponent<CarryCC>().Pickup(go);
            return transportJobFactory.Create(actor, go);
        } else {
            return null;
        }
    }

    IEnumerator HitAnimation() {
        // Shrinks the ship to 47/48 of its size for one Util.EighthSecond wait, then restores full
        // scale.
        transform.localScale = 47.0f / 48.0f * Vector3.one;
        yield return Util.EighthSecond;
        transform.localScale = Vector3.one;
    }

    public void OnCreateArrows(ArrowManager am) {
        foreach (var osp in outputStockpiles) {
            am.CreateArrow(transform, transform.position, osp.GetCenter(), am.cStockpileConnection);
        }
    }

    public void OnBeforeSerialize() {
    }

    public void OnAfterDeserialize() {
        instance = this;
    }

}
