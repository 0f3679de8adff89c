/*
 * A pooled action that runs one production job at a manual workshop. It claims the inputs, the
 * workshop and the output tile, plays a stepwise work phase and then queues the workshop's own
 * production task on the actor. Progress, particles and sound are updated once per step, and
 * Finish stops the workshop's production effects when the action ends. The output tile is restored
 * at once from its saved position, while the workshop and input objects are stored as strings and
 * resolved in a delayed callback after re-injection.
 */
using UnityEngine;
using Zenject;
using System.Collections;
using System.Collections.Generic;

namespace Actions
{
    [System.Serializable]
    public class Produce : AbstractAction, ISerializationCallbackReceiver
    {
        public ManualWorkshopCC workshop;
        public Tile outputPlace;
        public Recipe job;
        public List<GameObject> inputs;

        [SerializeField] private List<string> _inputs;
        [SerializeField] private string _workshop;
        [SerializeField] private Vector3 _outputPlace;

        [Inject]
        private TileManager tileManager;

        [Inject]
        Signal.ParticleEvent particleEvent;
        [Inject]
        Signal.SoundEvent soundEvent;

        [Inject]
        Pool poolInstance;

        public override string Animation()
        {
            return "Work";
        }

        public override GameObject gizmoObject()
        {
            return workshop?.gameObject;
        }

        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public class Pool : MemoryPool<Produce>
        {
        }

        public Produce Init(ManualWorkshopCC _workshop, Recipe _job, List<GameObject> _inputs, Tile _outputPlace)
        {
            workshop = _workshop;
            job = _job;
            inputs = _inputs;
            outputPlace = _outputPlace;

            if (workshop == null)
            {
                throw new System.NullReferenceException("workshop");
            }
            if (job == null)
            {
                throw new System.NullReferenceException("job");
            }
            if (inputs == null)
            {
                throw new System.NullReferenceException("inputs");
            }
            if (outputPlace == null)
            {
                throw new System.NullReferenceException("outputPlace");
            }

            return this;
        }

        public override void RequestResources(List<object> Resources)
        {
            Resources.AddRange(inputs);
            Resources.Add(workshop);
            Resources.Add(outputPlace);
        }

        public override void Finish(ActorCC actor)
        {
            base.Finish(actor);
            workshop?.effects.StopProductionEffects();
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            if (actor == null || workshop == null || job == null || outputPlace == null)
            {
                yield break;
            }

            workshop.effects?.StartProductionEffects();

            // The step count is the recipe build time rounded to the nearest int, and Unity rounds
            // .5 to the even value. So 2.6 gives 3 steps and 2.5 gives 2. A build time of 0.5 or
            // less gives zero steps and goes straight to the handoff.
            int stepsToProduce = Mathf.RoundToInt(job.buildtime);
            for (int i = 0; i < stepsToProduce; i++)
            {
                if (actor == null || workshop == null || job == null || outputPlace == null)
                {
                    yield break;
                }

                // Progress is i divided by the step count, so with 3 steps it reads 0, 0.33 and
                // 0.67; the loop never reports 1.
                workshop.effects.SetProductionProgress(i /  (float)stepsToProduce);
                
                particleEvent.Fire("MiniBuildParticleSystem", workshop.gameObject);
                soundEvent.Fire("Construct", actor.gameObject);
                // Each step lasts EffectiveDuration(level), so the total work time is the step
                // count times that value.
                yield return new WaitForSeconds(EffectiveDuration(level));
            }

            if (actor == null || workshop == null || job == null || outputPlace == null)
            {
                yield break;
            }

            // The actual output is left to the workshop's ExecuteProduction task, which is queued
            // after the actor gains 0.25 XP for this workshop type.
            actor.workSystem.AddWorkshopLevelXP(workshop.GetObjectType(), 0.25f);
            actor.workSystem.QueueTask(workshop.ExecuteProduction(actor, job, inputs, outputPlace));
        }

        #region ser

        public void OnBeforeSerialize()
        {
            SerializationUtil.GameObjectListToString(inputs, ref _inputs);
            SerializationUtil.MonoBehaviourToString(workshop, ref _workshop);
            _outputPlace = outputPlace;
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);

            outputPlace = tileManager.Get(_outputPlace);

            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToGameObjectList(_inputs, ref inputs);
            SerializationUtil.StringToMonoBehaviour(_workshop, ref workshop);
        }

        #endregion ser
    }

}
