/*
 * Keeps a wagon's transform on the track network. MoveIfPossible picks the current and next track
 * points through TrackUtil, and Move steps toward the next point and turns toward the track
 * direction. The last three track controllers reached are kept in tracksReserved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using System.Runtime.CompilerServices;

[Bind(Bind.From.New, Bind.As.Transient, true, null, null, Bind.SceneAll)]
[System.Serializable]
public class TrainTrackConnection
{
	[SerializeField] bool snapped = false;
	public TrackPoint currentTrackPoint;
	public TrackPoint nextTrackPoint;
  public Transform transform;
	[Inject] readonly TrackUtil trackUtil;

  [SerializeField] Quaternion targetRotation = Quaternion.identity;
  [NonSerialized] public List<TrackCC> tracksReserved = new List<TrackCC>();
  /// <summary>
  /// Counts calls since the last search, so a search runs at least on every eleventh call.
  /// </summary>
  int i;

  public Vector3 trackPointDelta { get{
    return currentTrackPoint!=null && nextTrackPoint!=null ? (nextTrackPoint.pos-currentTrackPoint.pos).normalized : Vector3.zero;
  } }

  [MethodImpl(MethodImplOptions.AggressiveInlining)] public bool CanDrive() {
    return nextTrackPoint != null && currentTrackPoint != null && nextTrackPoint != currentTrackPoint;
  }

  /// <summary>
  /// Steps v units toward nextTrackPoint. It turns only when both points exist, since otherwise the
  /// direction is zero.
  /// </summary>
  internal void Move(float v)
  {
    if (nextTrackPoint!=null)
    {
      MoveForward(v);
      if (trackPointDelta != Vector3.zero) {
        UpdateRotation();
      }
    }
  }

  private void UpdateRotation()
  {
    targetRotation = Quaternion.LookRotation(trackPointDelta, Vector3.up);
    // Lerp moves 5 × frame time of the way toward the track direction on each call, easing the
    // turn instead of snapping.
    transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation, 5*Time.deltaTime);
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)] private void MoveForward(float v)
  {
    transform.position = transform.position + (((nextTrackPoint.pos-transform.position)).normalized * v);
  }

  public void MoveIfPossible()
  {
    i++;
    
    // Example: starting from i = 0, calls 1 to 10 search only if the next point is nearer than the
    // current one; call 11 makes i 11 and searches anyway.
    if (i>10 || NearerToNextThanCurrent())
    {
      currentTrackPoint = trackUtil.FindNearestFromAllTracks(transform.position);
      if (currentTrackPoint != null) {
        // The next point is searched on the current piece near a spot 0.4 units ahead. If none is
        // found, the nearest point on any track is used.
        TrackPoint ntp = trackUtil.FindNearestFromCurrentTrack(currentTrackPoint!=null ? currentTrackPoint.trackController : null, currentTrackPoint,SearchPosition());
        UpdateTrackReservation();
        nextTrackPoint = ntp!=null ? ntp : trackUtil.FindNearestFromAllTracks(SearchPosition());
      }
      // Only the first point found snaps the transform onto the track; after that, position is
      // left to Move.
      if (!snapped && currentTrackPoint!=null)
      {
        snapped = true;
        transform.position = currentTrackPoint.pos;
      }
      i = 0;
    }
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)] private bool NearerToNextThanCurrent() {
    return nextTrackPoint != null && (currentTrackPoint != null && ExtGeometry.Dist2(nextTrackPoint.pos,transform.position) < ExtGeometry.Dist2(currentTrackPoint.pos,transform.position));
  }

  /// <summary>
  /// Example: holding A, B and C, reaching D leaves B, C and D. Revisiting a controller that is
  /// already held changes nothing.
  /// </summary>
  private void UpdateTrackReservation() {
    if (!tracksReserved.Contains(currentTrackPoint.trackController)) {
      tracksReserved.Add(currentTrackPoint.trackController);
      if (tracksReserved.Count>3) {
        tracksReserved.RemoveAt(0);
      }
    }
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)] private Vector3 SearchPosition() {    
    return transform.position + (transform.rotation * Vector3.forward * 0.4f);
  }

  /// <summary>
  /// _train is not used; only the transform and its starting rotation are stored.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)] public void Init(Transform transform, Train _train)
  {
    this.transform = transform;
    this.targetRotation = transform.rotation;
  }
}
