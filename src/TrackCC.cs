/*
 * Lays out tracks as world-space points that wagons move along, and a singleton helper finds the
 * track point nearest a position, either on one track or on any nearby track. A station track
 * starts red, turns yellow when a train stops on it, goes green after ten seconds and back to red
 * three seconds later. Trains may only drive on it while it is green. A track counts as occupied
 * by whichever wagon has reserved it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;
using System;
using Zenject;
using System.Runtime.CompilerServices;

public class TrackInfo : BuildingInfo {
	public Vector3[] Points;
	public bool Station = false;

	public override Type InstantiationType {
		get {
			return typeof(TrackCC);
		}
	}
}

public class TrackPoint {
	public Vector3 pos;
	public TrackCC trackController;
}

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class TrackUtil {

	const float maxPointDist2 = .2f * .2f;

	[Inject] private ReactiveCollection<TrackCC> trackCollection;

	public TrackPoint FindNearestFromCurrentTrack (TrackCC track, TrackPoint exclude, Vector3 position) {
		// The search position is stored in a field that the filter and sort helpers read.
		p = position;
		var tps = track.TranslatedPoints.
			Where(tp=>tp != exclude).
			Where(TrackPointNearEnough).
			OrderBy(PointDist);
		var ret = tps.FirstOrDefault();
		return ret;
	}

	Vector3 p;

	public TrackPoint FindNearestFromAllTracks (Vector3 _p) {
		p = _p;
		IEnumerable<TrackPoint> tps = trackCollection.Where(PointNearEnough).SelectMany(SelectTrackPoints);
		if (tps != null && tps.Count() > 0) {
			var res = tps.SmallestOrDefault(PointDist);
			return res;
		}
		return null;
	}

	private float PointDist (TrackPoint tp) {
		return tp.pos.Dist2(p);
	}

	private bool PointNearEnough (TrackCC tc) {
		// Only tracks within a squared distance of 1.6, about 1.26 units, are searched; a
		// single-track search keeps only points within 0.2 units.
		return tc.Dist2(p) < 1.6f;
	}

	private bool TrackPointNearEnough (TrackPoint tp) {
		return tp.pos.Dist2(p) < maxPointDist2;
	}

	private static IEnumerable<TrackPoint> SelectTrackPoints (TrackCC tc) {
		return tc.TranslatedPoints;
	}
}

public class TrackCC : BuildingCC<TrackInfo>{
	private enum StationState {
		GREEN, YELLOW, RED
	}

	StationState state;
	float waittime;

	[Inject] private ReactiveCollection<TrainWagonCC> trainWagonCollection;
	public TrainWagonCC trainOnTrack {
		get {
			return trainWagonCollection.FirstOrDefault(tw=>tw.trackConnection.tracksReserved.Contains(this));
		}
	}

	TrackPoint[] _translatedPoints;

	public TrackPoint[] TranslatedPoints {
		get {
			// Points are computed once and cached, so moving or rotating the track later leaves
			// them where they were first placed.
			if (_translatedPoints == null) {
				_translatedPoints = type.Points.Select(p => {
					var tp = new TrackPoint();
					// Each point is rotated with the track, offset by the track's position and
					// raised by one twelfth of a unit.
					tp.pos = transform.position + transform.rotation * p + Vector3.up * 1f / 12f;
					tp.trackController = this; 
					return tp;
				}).ToArray();
			}
			return _translatedPoints;
		}
	}

	public TrainWagonCC WagonOnTrack () {
		return trainWagonCollection.FirstOrDefault(x => tileManager.Get(x, 0, 0) == tileManager.Get(this, 0, 0));
	}

	public bool Green () {
		return !type.Station || state == StationState.GREEN;
	}

	public void TrainArrival() {
		SetState(StationState.YELLOW);
	}

	void Start() {
		if (type.Station) {
			SetState(StationState.RED);
		}
	}

	void SetState (StationState s) {
		if (state != s) {
			state = s;
			voxelModel.SetAnimationFrame((int)s);
			waittime = 0;
		}
	}


	void Update() {
		if (type.Station) {
			if (state == StationState.YELLOW) {
				waittime += Time.deltaTime;
				if (waittime>10) {
					SetState(StationState.GREEN);
				}
			}
			if (state == StationState.GREEN) {
				waittime += Time.deltaTime;
				if (waittime > 3) {
					SetState(StationState.RED);
				}
			}
		}
	}
}
