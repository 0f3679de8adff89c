/*
 * Lays a rail line one piece at a time from a cursor, and removes pieces again in reverse order.
 * Each Go method calls TryGo, which spawns a piece at nextPosition, turns the shared rotation and
 * records the step. SetLastPosition then moves the cursor and the indication arrow ahead. The
 * cursor state (lastTrack, lastPosition, nextPosition, rotation) is static, so every TrackLayer
 * instance shares it, while the five history lists belong to each instance. No piece can be laid
 * until StartNewTrack(GameObject, int) sets lastTrack from an existing piece; the parameterless
 * StartNewTrack only switches input to building a straight piece.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using ModestTree; using Zenject; using UnityEngine.Events;
using UniRx;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class TrackLayer : ModalPanel
{
  public GameObject container;
  /// <summary>
  /// The piece the next one attaches to. Null means no line is active, which grays the direction
  /// buttons and makes TryGo do nothing.
  /// </summary>
  public static GameObject lastTrack;
  /// <summary>
  /// history, positionhistory, rotationhistory, heighthistory and steplengthhistory are parallel lists;
  /// every add and remove must touch all five or Undo reads mismatched entries.
  /// </summary>
  List<GameObject> history = new List<GameObject>();
  public static Vector3 lastPosition;
  /// <summary>
  /// Where the next piece is spawned: lastPosition plus the step length along rotation.
  /// </summary>
  public static Vector3 nextPosition;
  List<Vector3> positionhistory = new List<Vector3>();
  /// <summary>
  /// Heading in whole degrees about the Y axis; turns add or subtract 90.
  /// </summary>
  public static int rotation;
  List<int> rotationhistory = new List<int>();
  List<bool> heighthistory = new List<bool>();
  List<float> steplengthhistory = new List<float>();
  GameObject IndicationArrow;
  /// <summary>
  /// True while laying on the raised level. It selects the bridge models and lifts the arrow, and
  /// it is what GoUp and GoDown check before building a ramp.
  /// </summary>
  bool high;
  [Inject] readonly ObjectFactory objectFactory;
  [Inject] readonly ObjectDestroyer objectDestroyer;  
  [Inject] readonly ObjectTypeRepo objectTypeRepo;  
  [Inject] readonly UIRepo uiRepo;
  [Inject] readonly Signal.TrackLayerStateChanged trackLayerStateChanged;

  public override string ButtonID() { return "Track"; }
  /// <summary>
  /// Creates the indication arrow once and builds the button column. The color lambdas rerun on
  /// trackLayerStateChanged, so each button turns gray whenever its move would not apply.
  /// </summary>
  public override void Start()
  {
    base.Start();
    if(IndicationArrow==null) {
      IndicationArrow = objectFactory.Create(objectTypeRepo.Get("IndicationArrow"),0,0,null,0,0);
    }
    if (container==null) {
      container = gameObject;
    }
    uiRepo.ButtonIcon(container)
        .UIIcon("tracksGen")
        .UIAction(()=> {
            StartNewTrack();
          });
    uiRepo.ButtonIcon(container)
        .UIIcon("tracksLeft")
        .UIAction(()=> {            
            GoLeft();
          })
        .UIColorImage(trackLayerStateChanged, () => { return lastTrack==null ? Color.gray : Color.white;  });        
    uiRepo.ButtonIcon(container)
        .UIIcon("tracksForward")
        .UIAction(()=> {            
            GoStraight();
          })
        .UIColorImage(trackLayerStateChanged, () => { return lastTrack==null ? Color.gray : Color.white;  });        
    uiRepo.ButtonIcon(container)
        .UIIcon("tracksRight")
        .UIAction(()=> {            
            GoRight();
          })
        .UIColorImage(trackLayerStateChanged, () => { return lastTrack==null ? Color.gray : Color.white;  });        
    uiRepo.ButtonIcon(container)
        .UIIcon("tracksUp")
        .UIAction(()=> {            
            GoUp();
          })
        .UIColorImage(trackLayerStateChanged, () => { return lastTrack==null || high ? Color.gray : Color.white;  });        
    uiRepo.ButtonIcon(container)
        .UIIcon("tracksDown")
        .UIAction(()=> {            
            GoDown();
          })
        .UIColorImage(trackLayerStateChanged, () => { return lastTrack==null || !high ? Color.gray : Color.white;  });        
    uiRepo.ButtonIcon(container)
        .UIIcon("tracksSemaphore")
        .UIAction(()=> {            
            GoSemaphore();
          })
        .UIColorImage(trackLayerStateChanged, () => { return lastTrack==null ? Color.gray : Color.white;  });        
    uiRepo.ButtonIcon(container)
        .UIIcon("tracksWrench")
        .UIAction(()=> {            
            GoFactory();
          });   

    uiRepo.ButtonIcon(container)
        .UIIcon("Close")
        .UIAction(()=> {            
            Undo();
          })
        .UIColorImage(trackLayerStateChanged, () => { return history.Count<=0 ? Color.gray : Color.white;  });
  }

  /// <summary>
  /// Destroys the newest piece and restores the cursor from the entry before it. Each entry stores
  /// the cursor origin and the rotation after its turn, so SetLastPosition rebuilds the same
  /// nextPosition that followed that step.
  /// </summary>
  private void Undo()
  {
    if (history.Count > 0)
    {
      GameObject removedTrack = history.ElementAt(history.Count - 1);
      history.RemoveAt(history.Count - 1);
      rotationhistory.RemoveAt(rotationhistory.Count - 1);
      heighthistory.RemoveAt(heighthistory.Count - 1);
      steplengthhistory.RemoveAt(steplengthhistory.Count - 1);
      positionhistory.RemoveAt(positionhistory.Count - 1); 
      objectDestroyer.Destroy(removedTrack);

      if (history.Count > 0) 
      {
        lastTrack = history.ElementAt(history.Count - 1);
        rotation = rotationhistory.ElementAt(history.Count - 1);
        high = heighthistory.ElementAt(history.Count - 1);
        SetLastPosition(positionhistory.ElementAt(history.Count - 1), steplengthhistory.ElementAt(history.Count - 1));
      }
      else
      {
        // With no entries left the line ends: position and rotation keep their values, but TryGo
        // refuses to build.
        lastTrack = null;
      }
    }
  }
  private void OnDisable()
  {
    if (IndicationArrow != null) IndicationArrow.SetActive(false);
  }
  private void OnEnable()
  {
    if (IndicationArrow != null) IndicationArrow.SetActive(true);
  }
  /// <summary>
  /// rotationoffset only turns the spawned model; rotationchange turns the heading for later
  /// pieces. trackoffset shifts the spawn point ahead of nextPosition, and steplength is how far
  /// the cursor then moves.
  /// </summary>
  private void TryGo(String model,int rotationoffset,int rotationchange, float trackoffset=0,float steplength = 1f)
  {
    if (lastTrack != null)
    {         
      // Example: rotation 90 gives forward (1,0,0), so with nextPosition (2,0,0) and trackoffset
      // 0.5 the piece spawns at (2.5,0,0). Only x and z are passed to Create.
      Vector3 spawnpos = nextPosition+Quaternion.Euler(0,rotation,0)*Vector3.forward*trackoffset;
      lastTrack = objectFactory.Create(objectTypeRepo.Get(model),spawnpos.x,spawnpos.z,null,0,rotation+rotationoffset);     
      // The heading turns before it is recorded and before SetLastPosition, so the stored rotation
      // and the new nextPosition both follow it. Example: GoRight at rotation 0 with nextPosition
      // (0,0,1) spawns a curve rotated 180 there, sets rotation to 90 and moves nextPosition to
      // (1,0,1).
      rotation+=rotationchange;
      positionhistory.Add(nextPosition);
      rotationhistory.Add(rotation);
      history.Add(lastTrack);
      heighthistory.Add(high);
      steplengthhistory.Add(steplength);
      SetLastPosition(nextPosition,steplength);      
      trackLayerStateChanged.Fire();
    }      
  }
  private void SetLastPosition(Vector3 lp,float steplength=1f)
  {
    lastPosition = lp;
    nextPosition = lastPosition+Quaternion.Euler(0,rotation,0)*Vector3.forward*steplength;   
    // The arrow sits over the cursor at height 0.5 on the ground level and 1.5 when raised.
    IndicationArrow.transform.position = lastPosition+Vector3.up*(!high ? 0.5f : 1.5f);
    IndicationArrow.transform.rotation = Quaternion.Euler(0,rotation,0);
  }
  public void GoStraight() { TryGo(!high ? "TracksStraight" : "TracksBridge",0,0); }
  public void GoSemaphore() { TryGo("TracksStation",0,0); }
  /// <summary>
  /// Switches input to placing a train factory instead of a track piece; the line cursor is left as
  /// it is.
  /// </summary>
  public void GoFactory() { ((DoBuild)inputManager.SetAction("DoDebugBuild")).SetType(objectTypeRepo.Get("TrainFactory"));  trackLayerStateChanged.Fire(); }
  public void GoLeft() { TryGo(!high ? "TracksCurve" : "TracksBCurve",-90,-90); }
  public void GoRight() { TryGo(!high ? "TracksCurve" : "TracksBCurve",180,90); }
  /// <summary>
  /// The ramp spawns half a unit ahead and the cursor advances 2 units. TryGo recorded the old
  /// level, so the last height entry is overwritten afterwards; an Undo back to the ramp then
  /// restores the raised level.
  /// </summary>
  public void GoUp() { if (!high) { TryGo("TracksRamp",0,0,0.5f,2f); high = true; if (lastTrack != null) heighthistory[heighthistory.Count - 1] = high; }  }
  /// <summary>
  /// Uses the same ramp model turned 180 so that it descends.
  /// </summary>
  public void GoDown() { if (high) { TryGo("TracksRamp",180,0,0.5f,2f); high = false; if (lastTrack != null) heighthistory[heighthistory.Count - 1] = high; } }
  /// <summary>
  /// Only starts placing a straight piece and resets to ground level. lastTrack stays as it was
  /// until the (GameObject, int) overload is called with a placed piece.
  /// </summary>
  public void StartNewTrack() { ((DoBuild)inputManager.SetAction("DoDebugBuild")).SetType(objectTypeRepo.Get("TracksStraight")); trackLayerStateChanged.Fire(); high = false; }
  /// <summary>
  /// Makes go the line's starting piece. nextPosition is one unit along the piece's own transform
  /// rotation, while later pieces take their heading from _rotation.
  /// </summary>
  public void StartNewTrack(GameObject go, int _rotation) {
    rotation = _rotation;
    lastPosition = go.transform.position;
    nextPosition = lastPosition+(go.transform.rotation*Vector3.forward);
    lastTrack = go;
    // Records the piece position, as TryGo entries do, so an undo back to this entry restores the
    // cursor at the piece.
    positionhistory.Add(lastPosition);
    rotationhistory.Add(rotation);
    history.Add(lastTrack);
    heighthistory.Add(high);
    steplengthhistory.Add(1f);
    trackLayerStateChanged.Fire(); }
  /// <summary>
  /// Editor markers: spheres one unit above nextPosition and one step beyond it.
  /// </summary>
  void OnDrawGizmos()
  {
    Gizmos.color = Color.green;
    Gizmos.DrawSphere(nextPosition + Vector3.up, 0.35f);    
    Gizmos.DrawSphere(nextPosition+(Quaternion.Euler(0,rotation,0)*Vector3.forward)+Vector3.up,0.35f);
  }
}
