/*
 * Base for pooled, serializable units of work that an actor performs. Subclasses override the
 * timing, the animation, the TaskExecute coroutine and the resources they need. RequestResources
 * fills a list that Reserve, Finish and BlockResources each rebuild through _Resources, so the
 * same objects are reserved up front, blocked and later freed. Finish runs at most once per Reset
 * and ends in Despawn, where pooled subclasses return themselves to their pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Zenject;

namespace Actions
{
	[Serializable]
	public abstract class AbstractAction
	{
		public bool done = false;
		public bool cancelled = false;
		public bool finished = false;
		[Inject]
		private TaskGroupRepo taskGroupRepo;

		public virtual IEnumerator TaskExecute(ActorCC actor, float level)  { yield return null; } // zum überschreiben
		public virtual float Duration() { return 1.0f; } // zum überschreiben
		public virtual float EffectiveDuration(float level) {
			// Higher skill level shortens the time: a Duration of 5 at level 2 gives 5 / 1.6 =
			// 3.125 seconds, and level 0 leaves Duration unchanged.
			return Duration() / (1.0f + 0.3f * level);
		} // zum überschreiben
		public virtual Vector3 gizmoPosition() { return gizmoObject() ? gizmoObject().transform.position : Vector3.zero; }
		public virtual GameObject gizmoObject() { return null; }
		public virtual void Cancel(ActorCC actor) {} // zum überschreiben
		public virtual string Animation() { return "Idle"; } // zum überschreiben
		
		public virtual void RequestResources(List<System.Object> list) {}
		public virtual void Despawn() {
			// noop
		}
		public virtual void Reset() {
			done = false;
			cancelled = false;
			finished = false;
		}

		private IEnumerable<System.Object> _Resources() {
			var res = new List<System.Object>();
			RequestResources(res);
			// A null resource throws here, so Reserve, Finish and BlockResources all fail for an
			// action whose target is missing.
			if (res.Any(e => e == null)) {
				throw new Exception("Null element added by RequestResources: " + GetType());
			}
			return res;
		}

		public void Reserve() {
			foreach(System.Object obj in _Resources()) {
				if (obj == null) {
					Debug.LogError("Trying to reserve null in "+GetType());
				}
				ExtGameObject.Reserve(this, obj);
			}
		}

		public virtual void Finish(ActorCC actor)
		{
			// The finished flag means repeated calls free resources and despawn only once, until
			// Reset clears it.
			if (finished) {
				return;
			}
			finished = true;
			foreach (System.Object obj in _Resources()) {
				ExtGameObject.Free(this, obj);
			}
			Despawn();
		}
		public void BlockResources()
		{
			foreach(System.Object obj in _Resources().NotNull()) {
				ReservedResources.Block(obj);
			}
			
		}
		
	}

}
