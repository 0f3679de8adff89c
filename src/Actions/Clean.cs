/*
 * Cleaning action: reserves the target item, destroys it through ObjectDestroyer, then waits one
 * second. The item reference is saved as a string and resolved again after loading. Unlike the
 * pooled actions, it keeps the base no-op Despawn.
 */
using Signal;
using UnityEngine;
using Zenject;
using System.Collections;
using UnityEngine.Serialization;
using System;

namespace Actions {
    
    [Serializable]
    public class Clean : AbstractAction, ISerializationCallbackReceiver
    {
        [SerializeField] private string _item;
        public GameObject item;
        [Inject]
        ObjectDestroyer objectDestroyer;

        public override float Duration() { return 1.0f; }
        
        public override GameObject gizmoObject() { return item; }
	    
        
        public Clean Init(GameObject _item)
        {
            item = _item;
            return this;
        }

        public override void RequestResources(System.Collections.Generic.List<object> Resources)
        {
            // The item is the only resource, so a null item makes reserving or finishing throw.
            Resources.Add(item);
        }
        
        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            // Destruction happens first, so the one-second wait runs after the item is already
            // gone.
            objectDestroyer.Destroy(item);
	        yield return new WaitForSeconds(Duration());
        }
        
        public void OnBeforeSerialize()
        {
            SerializationUtil.GameObjectToString(item, ref _item);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }
        
        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToGameObject(_item, ref item);
        }
    }
    
}
