/*
 * Moves the camera each frame toward the CameraTarget point and smooths both rotation and a zoom
 * value between 0 and 1. That zoom value drives the camera offset, field of view and depth of
 * field. Update lets the target update first, then closes a fraction of the gap, using unscaled
 * time so movement continues while game time is scaled or paused. Drag, AddZoom and Translate are
 * entry points for other code, and Translate moves the target along with the camera unless told
 * not to.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.Rendering;
using Zenject;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true)]
public class CameraController : MonoBehaviour
{
  public float rotation;
  public float rotationtarget;
  public float zoomSpeed = 3;
  public float mousewheelZoomIncrement = 0.5f;

  public float cameraAcceleration = 0.05f;

  public float height = 1;
  public float heighttarget = 1;

  public Vector3 position;
  public Vector3 cameraSpeed;
  public Vector3 cameraLookAtOffset;
  public Vector3 cameraOffset;
  public Vector3 cameraRelative;
  public Camera thiscamera;

  private PostProcessingBehaviour ppb;

  [Inject] private CameraTarget target;
  [Inject] private InputManager inputManager;
  [Inject] private PlayerSettings settings;
  [Inject] private ReactiveCollection<ShipCC> ships;

  public BoolReactiveProperty zoomedIn = new BoolReactiveProperty();
  public BoolReactiveProperty zoomedOut = new BoolReactiveProperty();
  
  // Use this for initialization
  void Start()
  {
    ppb = GetComponent<PostProcessingBehaviour>();
    UpdateDoF();
  }

  public void Initialize()
  {
    // Starts over the first ship's x and z, or at 10,10 when there are no ships.
    position.x = target.position.x = ships.FirstOrDefault()?.gameObject.transform.position.x?? 10;
    position.z = target.position.z = ships.FirstOrDefault()?.gameObject.transform.position.z ?? 10;
    // A zero move just copies position into the target so the two start in sync.
    Translate(Vector3.zero);
  }

  // Update is called once per frame
  void Update()
  {
    target.UpdateTarget();
    UpdateRotation();

    // The speed is proportional to the remaining gap: a gap of 20 with acceleration 0.05 moves 1
    // unit per second, slowing as it closes.
    cameraSpeed = (target.position - position) * cameraAcceleration;
    // Passing false keeps the target fixed; otherwise the target would move with the camera and
    // the gap would never close.
    Translate(cameraSpeed * Time.unscaledDeltaTime, false);

    height = Mathf.Lerp(height, heighttarget, Time.unscaledDeltaTime * zoomSpeed);

    // Height 0 scales the relative offset to 0.6 and height 1 to its full length; the result is
    // rotated about Y by the current rotation.
    transform.position = position + Quaternion.Euler(0, rotation, 0) * (cameraOffset + cameraRelative * Mathf.Lerp(0.6f, 1, height));
    transform.LookAt(position + cameraLookAtOffset);

    // Field of view runs from 20 degrees fully zoomed in to 50 fully out, so height 0.5 gives 35.
    thiscamera.fieldOfView = Mathf.Lerp(20, 50 /*lerped between 20 and 50*/, height);
  }

  private void UpdateRotation()
  {
    if (!inputManager.keysLocked)
    {
      if (Input.GetButton("RotateRight")) {
        // The rate grows with the square of the setting: a setting of 15 turns 90 degrees per
        // second, and 30 turns 360.
        rotationtarget += 90 * Time.unscaledDeltaTime * Mathf.Pow(settings.RotateSpeed.value / 15f, 2);
      }
      if (Input.GetButton("RotateLeft")) {
        rotationtarget -= 90 * Time.unscaledDeltaTime * Mathf.Pow(settings.RotateSpeed.value / 15f, 2);
      }
    }
    rotation = Mathf.Lerp(rotation, rotationtarget, 5 * Time.unscaledDeltaTime);
  }

  public void Drag(Vector3 d) {
    target.Follow(null);
    Translate(d);
    target.FinishDragTutorial();
    cameraSpeed = Vector3.zero;
  }

  public void AddZoom(float d)
  {
    // A negative d zooms in; the target is clamped to 0..1 whatever the step size.
    heighttarget = Mathf.Clamp01(heighttarget + d);

    if (d < 0)
    {
      // Zooming in also moves the target halfway toward the cursor's world position.
      target.Set((target.position.x + MouseController.cursorpos.x) / 2, (target.position.z + MouseController.cursorpos.z) / 2);
      zoomedIn.Value = true;
    }
    else if(d > 0)
    {
      zoomedOut.Value = true;
    }

    UpdateDoF();
  }

  internal Setting depthOfFieldEnabled;

  private void UpdateDoF()
  {
    if (ppb != null)
    {
      // Focus distance runs from 11.5 at zoom target 0 to 25 at 1. Depth of field is on only below
      // 15, that is a zoom target under about 0.26, and only when the setting exists and converts
      // to true.
      var dof = Mathf.Lerp(11.5f, 25, heighttarget);
      //note disable if equals is merely a speed enhancement
      var endof = dof < 15 & depthOfFieldEnabled != null && depthOfFieldEnabled;
      ppb.profile.depthOfField.enabled = endof;
      if (endof)
      {
        // The settings struct is copied, changed and assigned back, since changing the copy alone
        // has no effect.
        var s = ppb.profile.depthOfField.settings;
        s.focusDistance = dof;
        ppb.profile.depthOfField.settings = s;
      }
    }
  }

  public void Translate(Vector3 d, bool updatetarget = true)
  {
    position += d;
    if (updatetarget) target.Set(position.x, position.z);
  }
}
