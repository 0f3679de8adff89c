/*
 * A pooled action that puts an actor to sleep for a number of cycles, then fulfills its Sleep need
 * and clears the Sleeping flag. It claims no resources. The tile is used only as the gizmo
 * position and is saved as a Vector3, which TileManager looks up again after re-injection.
 */
using UnityEngine;
using Zenject;
using System.Collections;
using System.Collections.Generic;

namespace Actions
{
    [System.Serializable]
    public class Sleep : AbstractAction, ISerializationCallbackReceiver
    {
        public Tile tile;
        [SerializeField] private Vector3 _tile;

        [Inject]
        private TileManager tileManager;

        [Inject]
        Signal.ParticleEvent particleEvent;



        [Inject]
        Pool poolInstance;

        /// <summary>
        /// This is the cycle count. A new instance uses 8, while Despawn sets it to 10, so
        /// instances reused from the pool run 10 cycles.
        /// </summary>
        public int sleepcyclecount = 8;

        public override float Duration()
        {
            return 30.0f;
        }

        public override string Animation()
        {
            return "Sleep";
        }

        public override Vector3 gizmoPosition() { return tile; }

        public override void Despawn()
        {
            Reset();
            sleepcyclecount = 10;
            poolInstance.Despawn(this);
        }

        public class Pool : MemoryPool<Sleep>
        {
        }

        public Sleep Init(Tile _tile)
        {
            tile = _tile;
            return this;
        }

        public override void RequestResources(List<object> Resources)
        {
            //no needed resources
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            actor.Sleeping = true;

            if (actor == null)
            {
                yield break;
            }
            AnimationController animationController = actor.GetComponent<AnimationController>();
            ClockRepository.ClockSignal clockSignal = animationController.clockSignal;
            // Each cycle waits five seconds, then waits for a clock sync, then fires sleep
            // particles. So eight cycles take at least 40 seconds, whatever Duration() returns.
            for (int i = 0; i < sleepcyclecount; i++)
            {
                if (actor == null)
                {
                    yield break;
                }

                yield return new WaitForSeconds(5);
                yield return clockSignal.WaitForSync(2);
                particleEvent.Fire("SleepParticleSystem", actor.gameObject);
            }

            // This is reached only when the loop completes. On an early exit, neither the need nor
            // the Sleeping flag is changed here.
            actor.needCollection.Get("Sleep").Fulfill(100);
            actor.Sleeping = false;
        }


        #region serialization

        public void OnBeforeSerialize()
        {
            _tile = tile;
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);

            tile = tileManager.Get(_tile);
        }
        #endregion serialization
    }

}
