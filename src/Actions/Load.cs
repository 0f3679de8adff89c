/*
 * Pooled three-second action with the Work animation in which an actor loads an item into a ShipCC
 * as cargo. TaskExecute does nothing unless the ship, actor and item all exist; otherwise it fires
 * a "Load" sound with no source object and calls TryLoadCargo. The ship and item are requested as
 * resources, saved as strings, and restored by a callback scheduled after deserialization.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenject;

namespace Actions {
    [System.Serializable]
    public class Load : AbstractAction, ISerializationCallbackReceiver {

        [SerializeField] string _item;
        public ShipCC ch;
        public GameObject item;
        
        [SerializeField] string _ch;
        
        [Inject] Signal.SoundEvent soundEvent;
        
        public class Pool : MemoryPool<Load> {}
        [Inject] Actions.Load.Pool poolInstance;
        
        public override float Duration()
        {
            return 3.0f;
        }

        public override string Animation()
        {
            return "Work";
        }
        
        public override void Despawn() {
            Reset();
            poolInstance.Despawn(this);
        }
        
        public override GameObject gizmoObject()
        {
            // Returns null rather than throwing when the ship is gone.
            return this.ch == null ? null : this.ch.gameObject;
        }

        public Load Init(ShipCC _ch, GameObject _item) {
            ch = _ch;
            item = _item;
            return this;
        }
        
        public override void RequestResources(List<object> Resources) {
            Resources.Add(ch);
            Resources.Add(item);
        }
        
        public override IEnumerator TaskExecute(ActorCC actor, float level){

            // Nothing is yielded before the work, so loading happens on the coroutine's first
            // step.
            if(ch == null || actor == null || item == null) yield break;
            
            soundEvent.Fire("Load", null);
            ch.TryLoadCargo(item);
        }
        
        public void OnBeforeSerialize()
        {
            SerializationUtil.MonoBehaviourToString(ch, ref _ch);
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
            SerializationUtil.StringToMonoBehaviour(_ch, ref ch);
        }
    }
}
