/*
 * Drives a train from its locomotive wagon on each physics step. When the wagon's track connection
 * can drive, speed rises while the current track is green and the next track holds no other train,
 * and falls otherwise. Every wagon of the train is then moved by the same distance. Wagons are
 * reserved and taken off their tiles while the train moves, and are put back once speed returns to
 * zero. After deserialization the train reference is pushed back into each wagon and speed is
 * reset.
 */
using UnityEngine;
using UniRx;
using System;

public class LocomotiveInfo : ComponentInfo {
	public float deacceleration = 0;
	public float acceleration = 0;
	public float maxspeed = 0;

	public override Type InstantiationType {
		get {
			return typeof(LocomotiveCC);
		}
	}
}



[Serializable]
public class LocomotiveCC : WorldObjectController<LocomotiveInfo>, ISerializationCallbackReceiver 
{
	public bool active;
	public bool cargoLocked;
	public enum TrainState {
		Stopped,
		Accelerating,
		Running,
		Decelerating
	}
	public float speed = 0;
	public Train train;

	ParticleSystem particles;

	TrainWagonCC tw;
	
	public TrainState state;



	public bool ShouldDrive () {
		if (!active) {
			return false;
		}
		// Any missing link in this chain, or a signal that is not green, counts as not drivable.
		if (tw?.trackConnection?.currentTrackPoint?.trackController?.Green() != true) {
			return false;
		}
		var trainOnNextTrack = tw.trackConnection.nextTrackPoint.trackController.trainOnTrack ;
		if (trainOnNextTrack != null && trainOnNextTrack.train != train) {
			return false;
		}
		return true;
	}

	void Start() {
		tw = GetComponent<TrainWagonCC>();
		if (train == null) {
			train = tw.train;
		}
		particles = gameObject.transform.GetComponentInChildren<ParticleSystem>();
	}

	void FixedUpdate() {
		if (particles) {
			var em = particles.emission;
			em.rateOverTime = speed > 0 ? 20 : 2;
		}
		if (tw.trackConnection.CanDrive())
		{
			if (ShouldDrive()) {
				Accelerate();
			} else {
				Decelerate();
			}
			if(speed > 0) {
				Drive();
			}
		} 

		if (speed > 0 && !cargoLocked) {
			LockCargo();
		}

		// Speed reaches exactly zero here because Decelerate clamps it to 0.
		if (speed == 0 && cargoLocked) {
			UnlockCargo();
		}
	}

	void UnlockCargo() {
		foreach(var wagon in tw.train.wagons) {
			this.Free(wagon);
			wagon.RegisterToCurrentTile();
		}
		cargoLocked = false;
	}

	void LockCargo() {
		foreach(var wagon in tw.train.wagons) {
			this.Reserve(wagon);
			wagon.UnregisterFromCurrentTile();
		}
		cargoLocked = true;
	}

	void Drive () {
		foreach(var wagon in tw.train.wagons) {
			if (wagon == null) continue;
			var conn = wagon.trackConnection;
			if (conn == null) continue;
			conn.Move(speed * Time.fixedDeltaTime);
		}
	}

	void Decelerate() {
		speed -= type.deacceleration * Time.fixedDeltaTime;

		if (speed < 0) {
			speed = 0;
			state = TrainState.Stopped;
			// Arrival only counts when the train comes to rest on a station track, which then
			// starts its yellow wait.
			if (tw.trackConnection.currentTrackPoint.trackController.type.Station) {
				tw.trackConnection.currentTrackPoint.trackController.TrainArrival();
			}
		} else {
			state = TrainState.Decelerating;
		}
	}

	void Accelerate() {
		// Heavier trains gain speed more slowly; for example, acceleration 2 and weight 4 add 0.5
		// per second.
		float acc = type.acceleration /train.Weight();
		speed += acc * Time.deltaTime;
		if (speed > type.maxspeed) {
			state = TrainState.Running;
			speed = type.maxspeed;
		} else {
			state = TrainState.Accelerating;
		}
	}

	public void OnBeforeSerialize() {
		
	}

	public void OnAfterDeserialize() {
		DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
	}

	void OnDelayedDeserialize() {
		if (train != null) {
			foreach(var w in train.wagons) {
				w.train = train;
			}	
		}
		speed = 0;
		tw = GetComponent<TrainWagonCC>();
	}
}
