using Zenject; 
using System;
using UnityEngine;
public class VisibilityUpdaterInfo : ComponentInfo { 
  public override System.Type InstantiationType { get { return typeof(VisibilityUpdater); } } 
}
[Serializable]
public class VisibilityUpdater : WorldObjectController<VisibilityUpdaterInfo>
{
  [Inject] readonly Signal.EverySecondSecond everySecondSecond;
  [Inject] readonly Signal.ForceVisibilityUpdate forceUpdate;  
  
  /// <summary>
  /// Signals may be null when injection never ran, so they are checked before unlistening.
  /// </summary>
  void OnDestroy() {
    if (everySecondSecond!=null) {
      everySecondSecond.Unlisten(CheckVisibility);
    }
    if (forceUpdate!=null) {
      forceUpdate.Unlisten(CheckVisibility);
    }
  }

  [Inject] void Init()
  {
    everySecondSecond.Listen(CheckVisibility);
    forceUpdate.Listen(CheckVisibility);
  }

  private void CheckVisibility()
  {
    // An object with no tile counts as not visible.
    var newvis = tileManager.Get(gameObject)?.visible ?? false;
    
    // Renderers change only when visibility flips, so repeated checks do not restart particles.
    // The renderer's own state is the start, as a drop on a hidden tile may already have hidden it.
    var visible = GetComponent<MeshRenderer>().enabled;
    if (visible != newvis) {
      visible = newvis;
      if (visible) {
        MakeVisible(gameObject);
      } else {
        MakeInvisible(gameObject);
      }
    }
    
  }

  public static void MakeInvisible(GameObject go) {
    // Objects that ignore fog of war are never hidden; MakeVisible has no such check.
    if (!go.GetObjectType().IgnoresFogOfWar) {
      go.GetComponent<MeshRenderer>().enabled = false;
      go.GetComponentInChildren<ParticleSystem>()?.Stop();
    }
  }
  
  public static void MakeVisible(GameObject go) {
    go.GetComponent<MeshRenderer>().enabled = true;
    go.GetComponentInChildren<ParticleSystem>()?.Play();    
  }
}
