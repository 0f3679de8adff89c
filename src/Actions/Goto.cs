/*
 * Moves an actor to a fixed world point over the nav mesh, with a retry limit, an optional cancel
 * when enemies are visible, and a stuck check that hands the actor a wander task. Every Init
 * overload stores the target as a Vector3. TaskExecute plans a path between nav-mesh points near
 * the actor and the target, then loops every half second. It cancels on a missing actor, visible
 * enemies or no agent, re-plans when the path is invalid or absent, calls Arrive once the
 * remaining distance drops below targetdist, and cancels if the actor barely moved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using System.Linq;
using Zenject;

namespace Actions {
    [System.Serializable]
    public class Goto : AbstractAction {

        /// <summary>
        /// Cap on re-plans within TaskExecute; reaching it cancels the goto.
        /// </summary>
        const int maxretries = 30;
        /// <summary>
        /// Squared-distance threshold: 0.1 * 0.1 * 0.25 = 0.0025, so moving less than 0.05 units
        /// during one half-second tick counts as stuck.
        /// </summary>
        const float stuckThreshhold2 = 0.1f * 0.1f * 0.25f;

        public Vector3 target;
        public Vector3? targetRotation;

        public class Pool : MemoryPool<Goto> {}
        [Inject] Actions.Goto.Pool poolInstance;
        
        [Inject] TileManager tileManager;
        [Inject] Wander.Pool wanderPool;
        [Inject] Task.Pool taskPool;
        
        public float targetdist;
        public bool canceloncombat;
        public bool warpOnArrival;
        
        private int retries = 0;
    
        /// <summary>
        /// Position sampled before each half-second wait and compared after it to detect a stuck
        /// actor.
        /// </summary>
        [SerializeField] Vector3 lastposition;
        
        public override string ToString(){
            return $"Goto ({target}@rot{targetRotation})";
        }
        
        public override string Animation()
        {
            return "Walk";
        }
        
        public override Vector3 gizmoPosition()
        {
            return target;
        }
        
        public override void Despawn() {
            Reset();
            poolInstance.Despawn(this);
        }

        public Goto Init(Tile _tile, bool _canceloncombat = true, float _targetdist = 0.125f, bool _warponarrival = false) {
            // Tile x maps to world x and tile y to world z, at height 0, with no rotation; for
            // example, tile (3, 7) becomes (3, 0, 7).
            return Init(new Vector3(_tile.x, 0, _tile.y), null, _canceloncombat, _targetdist, _warponarrival);
        }
        
        public Goto Init(GameObject _to, bool _canceloncombat = true, float _targetdist = 0.125f, bool _warponarrival = false) {
            return Init(_to.transform.position, null, _canceloncombat, _targetdist, _warponarrival);
        }
        
        public Goto Init(Vector3 _target, Vector3? _rotation = null, bool _canceloncombat = true, float _targetdist = 0.125f, bool _warponarrival = false) {
            canceloncombat = _canceloncombat;
            targetRotation = _rotation;
            target = _target;
            targetdist = _targetdist;
            warpOnArrival = _warponarrival;
            return this;
        }
        
        public override void Finish(ActorCC actor)
        {
            base.Finish(actor);
            var agent = actor.navMesh.GetAgent();
            // Skips an agent that Arrive disabled when warping.
            if(agent != null && agent.enabled)
                agent.isStopped = true;
        }

        /// <summary>
        /// Snaps a point onto the nav mesh within maxDist using area mask 1. When no point is found
        /// it logs a warning and returns the input unchanged, so path planning still runs on the
        /// raw position.
        /// </summary>
        static Vector3 pointNear(Vector3 v, float maxDist = 5f){
            NavMeshHit hitResult;
            var result = NavMesh.SamplePosition(v, out hitResult, maxDist, 1);
            if(!result){
                Debug.LogWarning("Object not near nav mesh: " + v + " (dist=" + maxDist + ")");
                return v;
            }
            return hitResult.position;
        }

        public virtual float GetSpeed(ActorCC actor)
        {
            return actor.workSystem.GetSpeed() * GetSpeedFactor(actor.GetComponent<CarryCC>()?.carrying);
        }
        
        /// <summary>
        /// Slows carriers by weight with the factor 2 / (2 + Weight); for example, weight 2 gives
        /// 0.5 and weight 0 gives 1. With no carried item, no meta or no item info, the factor is
        /// 1.
        /// </summary>
        private static float GetSpeedFactor(GameObject carrying)
        {
            if(carrying != null && carrying.Meta() != null && carrying.GetObjectType().itemInfo != null)
                return 2.0f / (2.0f + carrying.GetObjectType().itemInfo.Weight);
            return 1.0f;
        }

        /// <summary>
        /// Plans the path directly with NavMesh.CalculatePath between snapped points, then hands it
        /// to the agent together with speed and rotation settings.
        /// </summary>
        void CalculatePath(ActorCC actor, NavMeshAgent navMeshAgent) {

            var path = new NavMeshPath();

            NavMesh.CalculatePath(
                pointNear(actor.gameObject.transform.position, 5),
                pointNear(target, 5),
                1,
                path
            );

            if(navMeshAgent != null){
                navMeshAgent.enabled = true;
                navMeshAgent.speed = GetSpeed(actor);
                navMeshAgent.updateRotation = true;
                navMeshAgent.isStopped = false;
                navMeshAgent.autoRepath = true;
                
                navMeshAgent.path = path;
            }
        }

        /// <summary>
        /// The agent is fetched once, and a null agent cancels the loop on its first pass, after
        /// the actor and combat checks.
        /// </summary>
        public override IEnumerator TaskExecute(ActorCC actor, float level){

            var navMeshAgent = actor.navMesh.GetAgent();

            AnimationController ac = actor.gameObject.GetComponent<AnimationController>();
            ac?.SetAnimation(Animation());

            CalculatePath(actor, navMeshAgent);
            
            while(true){
                if(actor == null){
                    Debug.Log("Cancel goto because actor=null");
                    cancelled = true;
                    yield break;
                }
                // If VisibleEnemies returns null, the null-conditional makes the comparison false,
                // so the task does not cancel.
                if(canceloncombat && actor.VisibleEnemies()?.Count() > 0){
                    cancelled = true;
                    yield break;
                }
                
                if(navMeshAgent == null){
                    Debug.Log("Cancel goto because no navmesh agent: " + actor.name);
                    cancelled = true;
                    yield break;
                }
                
                if(navMeshAgent.pathStatus == NavMeshPathStatus.PathInvalid || !navMeshAgent.hasPath){
                    // Each re-plan counts toward maxretries, and the remaining-distance check
                    // still runs on the same pass.
                    if(retries >= maxretries){
                        Debug.Log("goto failed (maxretries)");
                        cancelled = true;
                        yield break;
                    }
                    retries++;
                    CalculatePath(actor, navMeshAgent);
                }
                if (navMeshAgent.remainingDistance < targetdist) {
                    Arrive(actor, navMeshAgent);
                    
                    // Optional pause from the actor type after arriving, applied only when it is
                    // positive.
                    if(actor.type.WaitAfterMovement > 0)
                        yield return new WaitForSeconds(actor.type.WaitAfterMovement);
                    
                    yield break;
                }
                
                lastposition = actor.transform.position;

                yield return Util.HalfSecond;
                
                // Movement over the last half second; for example, a 0.04-unit move gives 0.0016,
                // which is below 0.0025, so the actor counts as stuck.
                var sd = (actor.transform.position-lastposition).sqrMagnitude;
                // A stuck actor gets a Wander task queued to a random walkable tile found around
                // it with argument 5, and this goto is cancelled whether or not a tile was found.
                if(sd < stuckThreshhold2){
                    
                    //try to fix it?
                    var wander_target = tileManager.RandomTileAroundWhere(
                        actor.gameObject,
                        t => t != null && t.type.Walkable,
                        5
                    );
                    
                    if(wander_target != null){
                        actor.workSystem.QueueTask(
                            taskPool.Spawn().Init(wanderPool.Spawn().Init(wander_target))
                        );
                    } else {
                        Debug.LogError("No wander target found");
                    }
                    cancelled = true;
                    yield break;
                }
            }
        }
        
        /// <summary>
        /// Stops the agent and switches to the Idle animation. With warpOnArrival the actor is
        /// placed exactly on the target, the agent is disabled, and the rotation, if given, is
        /// applied as Euler angles in degrees.
        /// </summary>
        private void Arrive(ActorCC actor, NavMeshAgent navMeshAgent)
        {

            navMeshAgent.isStopped = true;
            navMeshAgent.updateRotation = false;
            AnimationController ac = actor.gameObject.GetComponent<AnimationController>();
            ac?.SetAnimation("Idle");

            if(warpOnArrival){
                actor.transform.position = target;
                navMeshAgent.enabled = false;
                
                if(targetRotation.HasValue) actor.transform.localRotation = Quaternion.Euler(
                    targetRotation?.x ?? 0,
                    targetRotation?.y ?? 0,
                    targetRotation?.z ?? 0
                );
            }
        }
    }
}
