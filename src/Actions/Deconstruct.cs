/*
 * Deconstruction action on a DeconstructCC: five particle bursts spaced over the level-scaled
 * duration, then a sound and the component's Deconstruct call for the actor. It reserves only the
 * target and resolves it again from a string after loading. On Despawn it resets and returns to
 * its Zenject pool.
 */
using UnityEngine;
using System.Collections;
using Zenject;
using Signal;
using System;
using UnityEngine.Serialization;

namespace Actions
{
	[Serializable]
	public class Deconstruct : AbstractAction, ISerializationCallbackReceiver
	{
		[SerializeField] private string _task;
        private DeconstructCC task;
        [Inject]
        private ParticleEvent particleEvent;
        [Inject]
        private SoundEvent soundEvent;
        [Inject]
        private Pool poolInstance;
        
        public override float Duration() { return 5.0f; }
        public override string Animation() { return "Work"; }
        public override GameObject gizmoObject() { return task?.gameObject; }
        
        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public Deconstruct Init(DeconstructCC _task)
        {
            task = _task;
            return this;
        }

        public override void RequestResources(System.Collections.Generic.List<object> Resources)
        {
            Resources.Add(task);
        }
        
        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
	        for (int i = 0; i < 5; i++) {
		        // A target destroyed partway through ends the action with no sound and no
		        // Deconstruct call.
		        if (task == null) {
		        	yield break;
	        	}
	            particleEvent.Fire("MiniBuildParticleSystem", task.gameObject);
				// Each step is a fifth of the scaled duration: 5 / 5 / 1.6 = 0.625 seconds at
				// level 2, which makes 3.125 seconds overall, or 5 seconds at level 0.
				yield return new WaitForSeconds(Duration() / 5f / (1f + 0.3f * level));
	        }
            // A missing actor also skips the sound, because the sound is played on the actor's
            // GameObject.
            if (actor == null || task == null) {
            	yield break;
            }
            soundEvent.Fire("Deconstruct", actor.gameObject);
            task.Deconstruct(actor);
        }
        
        public void OnBeforeSerialize()
        {
            SerializationUtil.MonoBehaviourToString(task, ref _task);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }
        
        private void OnDelayedDeserialize()
        {
            // The target is read back in the MonoBehaviour string form that OnBeforeSerialize
            // writes.
            SerializationUtil.StringToMonoBehaviour(_task, ref task);
        }

        public class Pool : MemoryPool<Deconstruct>
        {
        }
	}
}
