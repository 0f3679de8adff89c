/*
 * A pooled action with no target and no claimed resources. The actor plays the Idle animation
 * while the coroutine waits Duration() seconds, which is three, ignoring level. It has no saved
 * state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenject;

namespace Actions
{
    [System.Serializable]
    public class Scout : AbstractAction
    {
        [Inject]
        Pool poolInstance;

        public override float Duration()
        {
            return 3.0f;
        }

        public override string Animation()
        {
            return "Idle";
        }

        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public class Pool : MemoryPool<Scout>
        {
        }

        public override void RequestResources(List<object> Resources)
        {
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            yield return new WaitForSeconds(Duration());
        }
    }

}
