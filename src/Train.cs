/*
 * Groups a locomotive and its wagons, and converts those object references to strings for Unity
 * serialization and back. OnAfterDeserialize injects dependencies, then defers turning the strings
 * back into objects to a scheduled callback rather than doing it during deserialization.
 */
using System.Collections.Generic;
using ModestTree; using Zenject; using System.Linq;
using UnityEngine;
[System.Serializable]
public class Train : ISerializationCallbackReceiver
{
  public LocomotiveCC locomotive;
  public List<TrainWagonCC> wagons = new List<TrainWagonCC>();
  [Inject] private readonly ObjectDestroyer objectDestroyer;  
  
  [SerializeField] List<string> _wagonrep;
  [SerializeField] string _locomotiverep;
    
  public Train() {}

  internal void Register(TrainWagonCC trainWagonController)
  {
    trainWagonController.train = this;
    wagons.Add(trainWagonController);
  }

  /// <summary>
  /// Returns one plus the number of registered units. For a train built by TrainFactoryCC with two
  /// wagons this gives 4, since the locomotive is also in wagons.
  /// </summary>
  internal float Weight()
  {    
    return 1 + wagons.Count;
  }

  internal void Destroy()
  {
    // Loops over a copy, so the wagons list can change while objects are destroyed without
    // breaking the enumeration.
    foreach (var wagon in wagons.ToList())
    {
      objectDestroyer.Destroy(wagon.gameObject);
    }
  }

  public void OnBeforeSerialize()
  {    
    SerializationUtil.MonoBehaviourListToString(wagons, ref _wagonrep);
    SerializationUtil.MonoBehaviourToString(locomotive, ref _locomotiverep);
  }

  public void OnAfterDeserialize()
  {
    this.Inject();
    DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
  }  

  void OnDelayedDeserialize()
  {
    SerializationUtil.StringToMonoBehaviourList(_wagonrep, ref wagons);
    SerializationUtil.StringToMonoBehaviour(_locomotiverep, ref locomotive);
  }
}
