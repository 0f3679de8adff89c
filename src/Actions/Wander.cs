/*
 * A pooled Goto variant that walks an actor to a target at half its work-system speed and refuses
 * unexplored ground. The other Goto settings are fixed in Init, and Despawn returns the instance
 * to its own pool.
 */
using UnityEngine;
using Zenject;

namespace Actions
{
    [System.Serializable]
    public class Wander : Goto
    {
        [Inject]
        Pool poolInstance;

        public override float GetSpeed(ActorCC actor)
        {
            return actor.workSystem.GetSpeed() / 2f;
        }

        public Wander Init(Vector3 _target)
        {
            bool allowUnexplored = false;
            base.Init(_target, default(Vector3?), true, 0.125f, allowUnexplored);
            return this;
        }

        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public class Pool : MemoryPool<Wander>
        {
        }
    }
    
}
