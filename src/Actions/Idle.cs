/*
 * Pooled action that plays the Idle animation and waits a random 0.5 to 2.5 seconds, using a wait
 * object taken from an injected WaitForSecondsPool.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using Zenject;

namespace Actions {
    [System.Serializable]
    public class Idle : AbstractAction {

        public class Pool : MemoryPool<Idle> {}
        [Inject] Actions.Idle.Pool poolInstance;
        [Inject] WaitForSecondsPool wfspool;        

        public override string Animation()
        {
            return "Idle";
        }
        
        public override void Despawn() {
            Reset();
            poolInstance.Despawn(this);
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level){
            
            yield return wfspool.Get(0.5f + Random.value * 2f);
        }
    }
}
