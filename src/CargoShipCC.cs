/*
 * Drives a spawned cargo ship through a per-frame mode machine. It waits for a harbour, steers to
 * the approach point, slides into the docking point and drops its cargo onto tiles. It then waits
 * until the harbour's ship tiles are empty, backs out and sails forward until off the map, where
 * it releases the harbour and destroys itself. Cargo objects are parented to the ship and reserved
 * while aboard, then freed on docking. Cargo and harbour references are kept as strings for
 * serialization and restored in a deferred step.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System;

public class CargoShipInfo : ComponentInfo {
    public float Speed = 1.0f;
    public float SlowSpeed = 0.5f;
    public float RotationSpeed = 30.0f;
    public float CargoHeight = 2.0f / 3.0f;

    public override Type InstantiationType {
        get {
            return typeof(CargoShipCC);
        }
    }
}

public class CargoShipCC : WorldObjectController<CargoShipInfo>, ISerializationCallbackReceiver {
    public List<GameObject> cargo = new List<GameObject>();
    public ShipMode currentMode;
    public HarbourCC harbour;

    [Inject]
    ObjectFactory objectFactory;
    [Inject]
    ObjectDestroyer objectDestroyer;

    int cargonum = 0;
    [SerializeField]
    List<string> _cargo;
    [SerializeField]
    string _harbour;


    public void Load(ObjectType ot) {
        var go = objectFactory.Create(ot, gameObject);
        Load(go);
    }

    void Load(GameObject go) {
        go.SetParent(gameObject);
        this.Reserve(go);
        // Lays cargo out two per row: index 0 sits at (-0.5, h, 1.5), 1 at (0.5, h, 1.5), 2 at
        // (-0.5, h, 0.5) and 3 at (0.5, h, 0.5), moving one unit back for each pair.
        go.transform.localPosition = new Vector3(-0.5f + cargonum % 2, type.CargoHeight, 1.5f - Mathf.Floor(cargonum / 2));
        cargo.Add(go);
        cargonum++;
    }

    public enum ShipMode { FINDHARBOUR, APPROACHHARBOUR, ENTERHARBOUR, UNLOAD, LEAVEHARBOUR, LEAVE}

    void Update() {
        switch (currentMode) {
            case ShipMode.FINDHARBOUR: FindHarbour(); break;
            case ShipMode.APPROACHHARBOUR: ApproachHarbour(); break;
            case ShipMode.ENTERHARBOUR: EnterHarbour(); break;
            case ShipMode.UNLOAD: Unload(); break;
            case ShipMode.LEAVEHARBOUR: LeaveHarbour(); break;
            case ShipMode.LEAVE: Leave(); break;

        }
    }

    void Leave() {
        transform.position += transform.rotation * Vector3.forward * type.Speed * Time.deltaTime;
        // Sails straight ahead until no tile is found at the ship's position, then removes the
        // ship.
        if (tileManager.Get(gameObject) == null) {
            LeaveMap();
        }
    }

    Vector3 LeaveHarbour() {
        // Moves back to the approach point at SlowSpeed without turning, and switches to LEAVE
        // within about 0.71 units of it.
        Vector3 dirvec = harbour.ApproachPoint() - transform.position;
        transform.position += Vector3.ClampMagnitude(dirvec, 1) * Time.deltaTime * type.SlowSpeed;
        if (dirvec.sqrMagnitude < 0.5f) {
            currentMode = ShipMode.LEAVE;
        }
        return dirvec;
    }

    void Unload() {
        if (harbour.ShipUnloaded()) {
            currentMode = ShipMode.LEAVEHARBOUR;
        }
    }

    Vector3 EnterHarbour() {

        Vector3 dirvec = harbour.DockingPoint() - transform.position;

        // Turns toward the harbour's heading plus 90 degrees of yaw while moving. ClampMagnitude
        // keeps full SlowSpeed beyond one unit and slows the ship linearly inside it. Docking ends
        // once the squared distance is under 0.5, about 0.71 units.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, AddAngle(harbour.transform.rotation, 0, 90, 0), Time.deltaTime * type.RotationSpeed);
        transform.position += Vector3.ClampMagnitude(dirvec, 1) * Time.deltaTime * type.SlowSpeed;
        if (dirvec.sqrMagnitude < 0.5f) {
            // Each cargo object is freed from the ship and registered on the tile under it. UNLOAD
            // then waits until the harbour reports its ship tiles empty.
            foreach (GameObject go in cargo) {
                this.Free(go);
                tileManager.Get(go).Register(go);
            }
            currentMode = ShipMode.UNLOAD;
        }
        return dirvec;
    }


    Quaternion AddAngle(Quaternion a, float x, float y, float z) {
        var eu = a.eulerAngles;
        return Quaternion.Euler(eu.x + x, eu.y + y, eu.z + z);
    }

    Vector3 ApproachHarbour() {
        Vector3 dirvec = harbour.ApproachPoint() - transform.position;
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dirvec, Vector3.up), Time.deltaTime * type.RotationSpeed);
        transform.position += transform.rotation * Vector3.forward * type.Speed * Time.deltaTime;
        if (dirvec.sqrMagnitude < 1f) {
            currentMode = ShipMode.ENTERHARBOUR;
        }
        return dirvec;
    }

    void FindHarbour() {
        if (harbour != null) {
            currentMode = ShipMode.APPROACHHARBOUR;
        }

    }

    void LeaveMap() {
        // Clearing currentShip lets the spawner assign another waiting ship to this harbour.
        harbour.currentShip = null;
        objectDestroyer.Destroy(gameObject);
    }

    public void OnBeforeSerialize()
    {
        SerializationUtil.GameObjectListToString(cargo, ref _cargo);
        SerializationUtil.MonoBehaviourToString(harbour, ref _harbour);
    }

    public void OnAfterDeserialize()
    {
        // The string-to-reference lookup is deferred through DelayedDeserializationBehaviour
        // instead of running inside the deserialization callback.
        ExtInjection.Inject(this);
        DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
    }
    
    private void OnDelayedDeserialize() {
        SerializationUtil.StringToGameObjectList(_cargo, ref cargo);
        SerializationUtil.StringToMonoBehaviour(_harbour, ref harbour);
    }
    
}
