/*
 * Construction action on a ConstructionJobCC. It reserves the job and its ingredients, consumes
 * the ingredients, then advances the voxel build progress over five timed steps before calling
 * Build. If the actor disappears partway through, the ingredients are restored. The job is
 * serialized as its GameObject's string form and fetched again as a component after loading, and
 * instances come from and return to a Zenject pool.
 */
using UnityEngine;
using System.Collections;
using Zenject;
using Signal;
using ModestTree;
using UnityEngine.Serialization;

namespace Actions {
    public class Construct : AbstractAction , ISerializationCallbackReceiver
    {
        [SerializeField] private string _taskobject;
        public ConstructionJobCC task;
        [Inject] VoxelModel voxelModel;
        [Inject] private ParticleEvent particleEvent;
        [Inject] private SoundEvent soundEvent;
        [Inject] private Pool poolInstance;
        
        public override float Duration() { return 5.0f; }
        public override string Animation() { return "Work"; }
        public override GameObject gizmoObject() { return task?.gameObject; }
        
        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public Construct Init(ConstructionJobCC _task)
        {
            task = _task;
            Assert.IsNotNull(task, "task");
            return this;
        }

        public override void RequestResources(System.Collections.Generic.List<object> Resources)
        {
            Assert.IsNotNull(task, "task");
            if (task == null)
            {
                return;
            }
            // The job goes in first, then each ingredient GameObject, so all of them are reserved
            // and freed together.
            Resources.Add(task);
            foreach (GameObject ingredient in task.ingredients)
            {
            	Resources.Add(ingredient);
            }
	    }
        
        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            Assert.IsNotNull(task, "task");
            if (task == null)
            {
	            yield break;
            }
			// Ingredients are consumed once before the loop; the exits taken when the actor is
			// missing give them back.
			task.ConsumeIngredients();
	        for (int i = 0; i < 5; i++) {
		        if (actor == null) {
		        	task?.RestoreIngredients();
		        	yield break;
	        	}
	        	if (task == null) {
	        		yield break;
	        	}
	            particleEvent.Fire("MiniBuildParticleSystem", actor.gameObject);
	            soundEvent.Fire("Construct", actor.gameObject);
				// Progress goes 0, 0.2, 0.4, 0.6, 0.8 across the steps, and the Build call after
				// the loop completes the job.
				voxelModel.Init(task.gameObject).SetBuildProgress(i/5f);
				// Each step waits EffectiveDuration, so at level 0 the five steps take 5 × 5 = 25
				// seconds in total.
				yield return new WaitForSeconds(EffectiveDuration(level));
	        }
	        
	        if (task == null || actor == null) {
	            task.RestoreIngredients();
	        	yield break;
	        }
            task.Build(actor);
        }

        public void OnBeforeSerialize()
        {
            Assert.IsNotNull(task, "task");
            if (task != null)
            {
                SerializationUtil.GameObjectToString(task.gameObject, ref _taskobject);
            }
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }
        
        private void OnDelayedDeserialize()
        {
            if (_taskobject != null)
            {
                GameObject go = null;
                SerializationUtil.StringToGameObject(_taskobject, ref go);
                Assert.IsNotNull(go, "go");
                if (go != null)
                {
                    // The string resolves to a GameObject, and the ConstructionJobCC is then read
                    // from it, matching OnBeforeSerialize storing task.gameObject.
                    task = go.GetComponent<ConstructionJobCC>();
                    Assert.IsNotNull(task, "task");
                }
            }
        }

        public class Pool : MemoryPool<Construct>
        {
        }
    }

}
