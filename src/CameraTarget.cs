/*
 * Tracks the ground point the camera aims at. Each frame UpdateTarget either follows an object,
 * leading it by its NavMeshAgent velocity, or drifts by linearspeed and clamps to 10 units beyond
 * the map edges. Scroll methods move the point relative to the camera's facing, stop any follow
 * and raise a flag per direction. CinematicCamera toggles a slow automatic drift.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using Zenject;
using Random = UnityEngine.Random;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneMain)]
public class CameraTarget
{
  [Inject] private MapSizeInfo mapSize;
  [Inject] private Camera camera;
  [Inject] private PlayerSettings playerSettings;
  [Inject] private SelectionController selectionController;
  [Inject] private InputUtil inputUtil;

  public float leadOnFollow = 1;
  public float MouseBorderScrollBorder = 0.03f;
  public Vector3 position;
  public Vector3 linearspeed;

  private GameObject follow;

  public BoolReactiveProperty scrolledUp = new BoolReactiveProperty();
  public BoolReactiveProperty scrolledDown = new BoolReactiveProperty();
  public BoolReactiveProperty scrolledLeft = new BoolReactiveProperty();
  public BoolReactiveProperty scrolledRight = new BoolReactiveProperty();

  public void UpdateTarget()
  {
    
    if (follow != null)
    {
      UpdateTargetFollow();
    }
    else
    {
      UpdateTargetFree();
    }
  }

  private void UpdateTargetFree()
  {
    position += linearspeed * Time.unscaledDeltaTime;

    // On a map of size 64, x and z stay within -10..74.
    if (position.x < -10) position.x = -10;
    if (position.z < -10) position.z = -10;

    if (position.x > (int) mapSize + 10) position.x = (int) mapSize + 10;
    if (position.z > (int) mapSize + 10) position.z = (int) mapSize + 10;
  }

  private void UpdateTargetFollow()
  {
    var nma = follow.GetComponent<NavMeshAgent>();
    if (nma != null)
    {
      // Aims ahead of a moving agent: a velocity of (2,0,0) with lead 1 puts the point 2 units in
      // front.
      position = follow.transform.position + (nma.velocity) * leadOnFollow;
    }
    else
    {
      position = follow.transform.position;
    }
  }

  public void Follow(GameObject go) {
    follow = go;
  }

  public void CinematicCamera() {
    // Acts as a toggle: a zero speed starts a drift and any other speed stops it.
    if(linearspeed == Vector3.zero)
    {
      Vector3 randomTowardsTarget;
      if (selectionController.SelectedTiles.Count > 0)
      {
        // Drifts toward the first selected tile when there is one, otherwise in a random flat
        // direction.
        randomTowardsTarget = (Vector3) selectionController.SelectedTiles[0] - position;
      }
      else
      {
        randomTowardsTarget = new Vector3((Random.value - 0.5f), 0, (Random.value - 0.5f));
      }
      var randomDir = randomTowardsTarget.normalized;
      var ss = 2f;
      // Shift and control each halve the base speed of 2, so both together give 0.5 units per
      // second.
      if (inputUtil.shift()) ss /= 2;
      if (inputUtil.control()) ss /= 2;
      linearspeed = randomDir * ss;
      // Steps back 10 units against the drift so the drift passes over the starting point.
      position -= randomDir * 10;
    }
    else
    {
      linearspeed = Vector3.zero;
    }
  }
  public void ProcessMouseMove(float x, float y) {
    if (!InputManager.MouseOnScreen()) return;
    if (playerSettings.BorderScroll.value>0 && !EventSystem.current.IsPointerOverGameObject()) {
      if (x < MouseBorderScrollBorder) ScrollLeft();
      if (x > (1-MouseBorderScrollBorder)) ScrollRight();
      // The vertical border is scaled by the aspect ratio so it matches the horizontal one in
      // pixels; at 16:9 it is about 0.053 of the height.
      if (y < MouseBorderScrollBorder * Screen.width / Screen.height) ScrollDown();
      if (y > 1 - MouseBorderScrollBorder * Screen.width / Screen.height) ScrollUp();
    }
    // Keeps the point on the ground plane, since scrolling along the camera's tilted up vector
    // adds height.
    position.y = 0;
  }

  public void ScrollDown()
  {
    // Moves along the camera's screen-up direction at 3 times the scroll speed setting per second.
    position -= camera.transform.rotation * Vector3.up * 3 * playerSettings.ScrollSpeed.value * Time.unscaledDeltaTime;
    scrolledDown.Value = true;
    Follow(null);
  }

  public void ScrollUp()
  {
    position += camera.transform.rotation * Vector3.up * 3 * playerSettings.ScrollSpeed.value * Time.unscaledDeltaTime;
    scrolledUp.Value = true;
    Follow(null);
  }

  public void ScrollRight()
  {
    position -= camera.transform.rotation * Vector3.left * 3 * playerSettings.ScrollSpeed.value * Time.unscaledDeltaTime;
    scrolledRight.Value = true;
    Follow(null);
  }

  public void ScrollLeft()
  {
    position += camera.transform.rotation * Vector3.left * 3 * playerSettings.ScrollSpeed.value * Time.unscaledDeltaTime;
    scrolledLeft.Value = true;
    Follow(null);
  }

  public void FinishDragTutorial()
  {
    // Marks all four directions as done at once.
    scrolledUp.Value = scrolledDown.Value = scrolledLeft.Value = scrolledRight.Value = true;
  }

  public void Set(float x, float z)
  {
    position.x = x;
    position.z = z;
  }
}
