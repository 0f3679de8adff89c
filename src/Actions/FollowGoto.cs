/*
 * Walks an actor toward a GameObject whose position may change, re-aiming the actor's NavMeshAgent
 * at the target's current position every 0.9 seconds until it is within reach. The task is marked
 * cancelled if the target or actor disappears and ends normally on arrival. Finish stops the
 * agent. The target is saved as a string and restored by a callback scheduled after
 * deserialization.
 */
using UnityEngine;
using System.Collections;
using Zenject;

namespace Actions {
    [System.Serializable]
    public class FollowGoto : AbstractAction, ISerializationCallbackReceiver {

        public GameObject target;
            
        public class Pool : MemoryPool<FollowGoto> {}
        [Inject] Actions.FollowGoto.Pool poolInstance;
        
        [SerializeField] string _target;
        
        public override string Animation()
        {
            return "Walk";
        }
        
        public override Vector3 gizmoPosition()
        {
            // Missing or inactive targets report Vector3.zero.
            return target != null && target.activeSelf ? target.transform.position : Vector3.zero;
        }

        public FollowGoto Init(GameObject _to) {
            target = _to;
            return this;
        }
        
        public override void Finish(ActorCC actor)
        {
            base.Finish(actor);
            var agent = actor.navMesh.GetAgent();
            // The agent is stopped only when GetAgent returns one.
            if(agent != null)
                agent.isStopped = true;
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level){
            while(true){
                
                if(
                    target == null
                    || actor == null
                ) {
                    cancelled = true;
                    yield break;
                }
                
                // Arrival is checked before the agent is touched, so an actor already in reach
                // never starts moving.
                if(arrived(actor.gameObject)) yield break;
                
                var navMeshAgent = actor.navMesh.GetAgent();
                navMeshAgent.enabled = true;

                navMeshAgent.speed = actor.workSystem.GetSpeed();
                navMeshAgent.destination = target.transform.position;
                navMeshAgent.updateRotation = true;
                navMeshAgent.autoRepath = true;
                navMeshAgent.isStopped = false;
                
                // The destination is refreshed only once per 0.9-second tick, and in between the
                // agent heads for the last position it was given.
                yield return new WaitForSeconds(0.9f);
            }
        }

        public bool arrived(GameObject actor){
            // Arrival means Dist2 between the actor and the target is at most 1.
            return actor.Dist2(target) <= 1f;
        }
        
        public void OnBeforeSerialize()
        {
            SerializationUtil.GameObjectToString(target, ref _target);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToGameObject(_target, ref target);
        }
    }
}
