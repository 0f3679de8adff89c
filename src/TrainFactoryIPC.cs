/*
 * Shows an info panel for one selected train factory: a title, a follow button, a label with the
 * number of connected units and a button that builds a train there. Initialize stores the factory
 * and fires trainFactoryStateChanged, which the label listens to.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ModestTree; using Zenject; 

using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class TrainFactoryIPC : AbstractIPC
{
  public TrainFactoryCC selectedFactory;
  [Inject] readonly UIRepo uiRepo;
  [Inject] readonly Signal.TrainFactoryStateChanged trainFactoryStateChanged;
  
  string SizeText()
  {
    // Returns null when no factory is selected.
    return selectedFactory != null ? selectedFactory.GetAll().Count().ToString() : null;
  }

  void BuildTrain()
  {
    // The button does nothing until Initialize has selected a factory.
    if (selectedFactory == null) { return; }
    
    selectedFactory.BuildTrain();
  }

  public override void Initialize(object o)
  {
    selectedFactory = (TrainFactoryCC)o;    
    trainFactoryStateChanged.Fire();
  }
  public override void UpdateUI()
  {
    uiRepo.Title(gameObject).UIText("Train Factory");
    AddFollowButton(gameObject);
    uiRepo.Label(gameObject).UIText(trainFactoryStateChanged,SizeText);  
    uiRepo.ButtonLabelIcon(gameObject).UIText("Build train").UIAction(BuildTrain);
  }
}
