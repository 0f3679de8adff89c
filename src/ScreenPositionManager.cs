/*
 * Keeps four camera bookmarks. Shift plus a ScreenPosition button saves the controller's x/z
 * position and target zoom, and the button alone restores them.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using Zenject;

public class ScreenPositionManager : MonoBehaviour {
  /// <summary>
  /// The position's y component holds the world z coordinate.
  /// </summary>
  private class ScreenState
  {
    public Vector2 position;
    public float height;
  }
  private ScreenState s1;
  private ScreenState s2;
  private ScreenState s3;
  private ScreenState s4;

  [Inject]
  private CameraController cc;
  [Inject]
  private CameraTarget cameraTarget;
  [Inject]
  private InputUtil inputUtil;

  public void Update()
  {
    if (Input.GetButtonDown("ScreenPosition 1"))
    {
      if (inputUtil.shift()) Save(ref s1);
      else Restore(s1);
    }
    if (Input.GetButtonDown("ScreenPosition 2"))
    {
      if (inputUtil.shift()) Save(ref s2);
      else Restore(s2);
    }
    if (Input.GetButtonDown("ScreenPosition 3"))
    {
      if (inputUtil.shift()) Save(ref s3);
      else Restore(s3);
    }
    if (Input.GetButtonDown("ScreenPosition 4"))
    {
      if (inputUtil.shift()) Save(ref s4);
      else Restore(s4);
    }
  }

  private void Save(ref ScreenState s)
  {
    // The field is passed by ref because a new object replaces it; without ref only the local
    // would change.
    s = new ScreenState()
    {
      position = cc.position.XZ(),
      height = cc.heighttarget
    };
  }

  private void Restore(ScreenState s)
  {
    // Restoring a slot that was never saved does nothing.
    if (s == null) return;
    cc.position.x = s.position.x;
    cc.position.z = s.position.y;
    
    // Moves the target as well, or Update would pull the camera back toward the old target.
    cameraTarget.Set(cc.position.x, cc.position.z);

    // Setting both height and its target makes the zoom jump instead of easing.
    cc.height = s.height;
    cc.heighttarget = s.height;
  }
}
