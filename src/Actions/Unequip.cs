/*
 * A pooled action that makes the actor drop its equipment at once through its work system's
 * TryUnequip, then yields a single frame. It takes no target, claims nothing and has no saved
 * state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenject;

namespace Actions
{
    [System.Serializable]
    public class Unequip : AbstractAction
    {
        [Inject]
        Pool poolInstance;

        public override float Duration()
        {
            return 0.5f;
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

        public class Pool : MemoryPool<Unequip>
        {
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            actor.workSystem.TryUnequip();
            yield return null;
        }
    }

}
