/*
 * Drinking action: after a two-second wait, the drink object is destroyed if it still exists, and
 * the actor's Drink need is fulfilled by 100 with a sound. The drink is the only reserved
 * resource. It is saved as a string for serialization and resolved later, and the instance returns
 * to its pool on Despawn.
 */
using UniRx;
using UnityEngine;
using Zenject;
using System.Collections;
using Signal;
using UnityEngine.Serialization;
using System;

namespace Actions {
    
    [Serializable]
    public class Drink : AbstractAction, ISerializationCallbackReceiver
    {
        [SerializeField] private string _drink;
        [SerializeField] private Vector3 _tile;
        public GameObject drink;
        [Inject]
        ObjectDestroyer objectDestroyer;
        [Inject]
        private SoundEvent soundEvent;
        [Inject]
        private Pool poolInstance;

        public override float Duration() { return 2.0f; }
        public override string Animation() { return "Idle"; }
        public override GameObject gizmoObject() { return drink; }
        
        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }
        
        public Drink Init(GameObject _drink)
        {
            drink = _drink;
            return this;
        }

        public override void RequestResources(System.Collections.Generic.List<object> Resources)
        {
            Resources.Add(drink);
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            // The wait comes first, so the actor and the drink are checked only afterwards; an
            // actor lost during the wait gets nothing.
            yield return new WaitForSeconds(Duration());
            if (actor == null) {
                yield break;
            }
            // A drink that is already gone by then still lets the need be fulfilled.
            if (drink != null)
            {
                objectDestroyer.Destroy(drink);
            }
            actor.needCollection.Get("Drink").Fulfill(100.0f);
            soundEvent.Fire ("Drink", actor.gameObject);
        }
        
        public void OnBeforeSerialize()
        {
            SerializationUtil.GameObjectToString(drink, ref _drink);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this) ;
            // As in the other actions, the reference lookup is deferred out of Unity's
            // deserialization callback.
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }
        
        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToGameObject(_drink, ref drink);
        }
        
        public class Pool : MemoryPool<Drink>
        {
        }
    }

}
