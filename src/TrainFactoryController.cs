/*
 * Turns a factory building and the units connected behind it into a train. A locomotive goes at
 * the head unit and one wagon at each other unit, all facing this building's rotation. The Train
 * comes from the DI container so that its injected destroyer is filled.
 */
using System.Linq;
using ModestTree; using Zenject; using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class TrainFactoryInfo : BuildingInfo {    
  public override System.Type InstantiationType { get { return typeof(TrainFactoryCC); } }
}
public class TrainFactoryCC : ConnectedBuildingCC<TrainFactoryInfo>
{
  [Inject] readonly ObjectFactory objectFactory;
  [Inject] readonly DiContainer diContainer;

  public void BuildTrain()
  {
    Train train = diContainer.Instantiate<Train>();
    BuildLocomotive(train);
    
    // Wagons are registered in the reverse of the order GetUnitsBehind yields. The head is skipped
    // because the locomotive already stands there.
    foreach (var w in GetHead().GetUnitsBehind().Reverse())
    {
      if (w != GetHead())
      {
        BuildWagon(train, w);
      }
    }
  }

  private void BuildWagon(Train train, ConnectedBuildingCC<TrainFactoryInfo> w)
  {
    GameObject wagon = objectFactory.Create("TrainWagon", w.transform.position.x, w.transform.position.z);
    wagon.transform.rotation = gameObject.transform.rotation;

    train.Register(wagon.GetComponent<TrainWagonCC>());
  }

  private void BuildLocomotive(Train train)
  {    
    GameObject locomotive = objectFactory.Create("TrainLocomotive", GetHead().transform.position.x, GetHead().transform.position.z);
    locomotive.transform.rotation = gameObject.transform.rotation;
    
    // The locomotive is also registered through its wagon component, so it is the first entry in
    // train.wagons.
    train.Register(locomotive.GetComponent<TrainWagonCC>());
    train.locomotive = locomotive.GetComponent<LocomotiveCC>();
  }
}
