/*
 * Runs wagons on track, lets each carry one item as cargo and saves that cargo by reference. Each
 * wagon listens to the drop and pickup events of its tile: it loads items dropped there while it
 * is stopped, and clears its cargo when the item is picked up. FixedUpdate drives the
 * TrainTrackConnection, which Start binds to this transform.
 */
using Zenject; 
using UnityEngine;
using UniRx;
using System.Linq;
using System;

public class TrainWagonInfo : ComponentInfo { 
  /// <summary>
  /// Whether this wagon type takes cargo, and the local height the cargo is placed at.
  /// </summary>
  public bool Cargo;
  public float CargoHeight;
  public override System.Type InstantiationType { get { return typeof(TrainWagonCC); } }
}

[Serializable]
public class TrainWagonCC : WorldObjectController<TrainWagonInfo>, ISerializationCallbackReceiver
{
  public GameObject cargo;
  public Train train;

  [Inject] readonly GameObjectManager gameObjectManager;
  [Inject] readonly ReactiveCollection<TrainWagonCC> trainWagonCollection;

  [Inject][SerializeField] public TrainTrackConnection trackConnection;

  [SerializeField] string _cargorep;
  
  /// <summary>
  /// A wagon can load only if its type takes cargo, it holds none, Available() holds, and its
  /// locomotive is absent or stopped.
  /// </summary>
  public bool CanLoad() { return type.Cargo && cargo == null && this.Available() && (train.locomotive == null  || train.locomotive.state == LocomotiveCC.TrainState.Stopped); }  
  /// <summary>
  /// Method-group form used by the Where filter in ProcessDrop.
  /// </summary>
  static bool CanLoad(TrainWagonCC twc) {
    return twc.CanLoad();
  }
  private void FixedUpdate()
  {
    trackConnection.MoveIfPossible();
  }  
  void Start()
  {
    RegisterToCurrentTile();
    trackConnection.Init(transform,train);
  }

  void OnDestroy()
  {
    UnregisterFromCurrentTile();
  }

  internal void UnregisterFromCurrentTile()
  {
    tileManager.Get(gameObject).OnDrop -= ProcessDrop;
    tileManager.Get(gameObject).OnPickup -= ProcessPickup;
  }

  internal void RegisterToCurrentTile()
  {
    tileManager.Get(gameObject).OnDrop += ProcessDrop;
    tileManager.Get(gameObject).OnPickup += ProcessPickup;
  }

  /// <summary>
  /// The item leaves its tile's registry and becomes a child of the wagon, raised by CargoHeight.
  /// </summary>
  public void LoadCargo(GameObject objectToLoad)
  {
    cargo = objectToLoad;
    tileManager.Get(cargo).Unregister(cargo);
    cargo.SetParent(gameObject);
    cargo.transform.localPosition = Vector3.up*type.CargoHeight;
    cargo.transform.localRotation = Quaternion.identity;
  }

  /// <summary>
  /// Returns the item to the parent that GameObjectManager keeps for its type, then clears the
  /// reference.
  /// </summary>
  public void UnloadCargo()
  {    
    cargo.SetParent(gameObjectManager.GetParentFor(cargo.GetObjectType()));
    cargo.transform.localPosition = Vector3.zero;
    cargo = null;
  }

  public void ProcessDrop(GameObject go)
  {
    // Every wagon on the tile receives this event. Checking that no wagon holds the item yet stops
    // later handlers from loading it a second time.
    if (go.IsItem() && !trainWagonCollection.Any(x => x.cargo == go))
    {
      // The first wagon able to load on the item's tile is given the item.
      foreach (var wagon in trainWagonCollection.Where(CanLoad).Where(x=>tileManager.Get(x)==tileManager.Get(go)))
      {
        wagon.LoadCargo(go);
        break;
      }    
    }
  }  

  internal void ProcessPickup(GameObject go)
  {
    if (go.IsItem())
    {
      // Only wagons on the item's tile are checked.
      foreach (var wagon in trainWagonCollection.Where(x=>tileManager.Get(x)==tileManager.Get(go)))
      {
        if (wagon.cargo == go) {
          wagon.cargo = null;  
        }      
      }
    }
  }
    
  public void OnBeforeSerialize()
  {
    if (cargo != null)
    {
      SerializationUtil.GameObjectToString(cargo, ref _cargorep);
    }
    else
    {
      // An empty string marks "no cargo" for OnDelayedDeserialize.
      _cargorep = string.Empty;
    }
  }

  public void OnAfterDeserialize()
  {
    // Injects this wagon and its connection and rebinds the connection's transform. The cargo
    // lookup is deferred to a scheduled callback.
    this.Inject();
    trackConnection.Inject();

    trackConnection.transform = transform;

    DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
  }  

  void OnDelayedDeserialize()
  {
    GameObject c = null;

    if (_cargorep != null && _cargorep != string.Empty)
    {
      SerializationUtil.StringToGameObject(_cargorep, ref c);

      // Unity's bool conversion is false for a missing or destroyed object, so a cargo that cannot
      // be found is skipped.
      if (c)
      {
        LoadCargo(c);
      }
    }
  }
}
