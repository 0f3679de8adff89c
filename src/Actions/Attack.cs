/*
 * Melee attack action: it deals one hit to a target HitpointCC, plays a combat sound, then waits
 * 1.5 seconds, and it reserves no resources. The target is stored as a string for Unity
 * serialization and looked up again after loading. Instances are recycled through a Zenject memory
 * pool.
 */
using Signal;
using UnityEngine;
using Zenject;
using System.Collections;
using UnityEngine.Serialization;
using System;

namespace Actions {
    
    [Serializable]
    public class Attack : AbstractAction, ISerializationCallbackReceiver
    {
        [SerializeField] private string _enemy;
        public HitpointCC enemy;
        [Inject] private SoundEvent soundEvent;
        [Inject] private Pool poolInstance;
        
        public override Vector3 gizmoPosition()
        {
            return enemy != null && enemy.gameObject != null ? enemy.gameObject.transform.position : Vector3.zero;
        }

        public override float Duration()
        {
            return 1.5f;
        }
        
        public override string Animation()
        {
            return "Attack";
        }

        public override string ToString()
        {
            return $"Attack {enemy}";
        }

        public override void Despawn()
        {
            // Reset runs before the instance goes back to the pool, so a reused instance starts
            // with done, cancelled and finished cleared.
            Reset();
            poolInstance.Despawn(this);
        }
        
        public Attack Init(HitpointCC _enemy)
        {
            enemy = _enemy;
            return this;
        }
        
	    public override IEnumerator TaskExecute(ActorCC actor, float level)
	    {
            if (enemy == null)
            {
	            yield break;
            }
            // Damage is the actor's unarmed value plus the skill level, rounded: 3 + 1.4 = 4.4
            // gives 4, and Mathf.RoundToInt sends exact halves to the even integer.
            enemy.Damage(Mathf.RoundToInt(actor.type.UnarmedMeleeAttack + level));
            soundEvent.Fire("MeleeCombat", enemy.gameObject);
            
	        yield return new WaitForSeconds(Duration());
	    }
        
        public void OnBeforeSerialize()
        {
            SerializationUtil.MonoBehaviourToString(enemy, ref _enemy);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            // The target lookup is deferred to a later scheduled callback instead of running
            // inside Unity's deserialization callback, where most engine calls are not allowed.
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToMonoBehaviour(_enemy, ref enemy);
        }

        public class Pool : MemoryPool<Attack>
        {
        }
    }
    
}
