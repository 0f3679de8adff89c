using UnityEngine;
using Zenject;
using System.Collections.Generic;

namespace Actions {
    /// <summary>
    /// Loads a carried item onto a conveyor belt; both references are stored by name and resolved
    /// after loading.
    /// </summary>
    [System.Serializable]
    public class DropOntoBelt : AbstractAction, ISerializationCallbackReceiver {
        public ConveyorBeltCC belt;
        public GameObject item;

        [SerializeField] string _item;
        [SerializeField] string _belt;
        
        /// <summary>
        /// Assumes belt is set; a null belt throws here.
        /// </summary>
        public override GameObject gizmoObject()
        {
            return this.belt.gameObject;
        }

        public DropOntoBelt Init(ConveyorBeltCC _belt, GameObject _object) {
            this.belt = _belt;
            this.item = _object;
            return this;
        }
        
        public override void RequestResources(List<object> Resources) {
            Resources.Add(belt);
            Resources.Add(item);
        }
        
        /// <summary>
        /// Waits one frame before loading, so the belt receives the item on the next frame, not on
        /// the first step. The item is freed first, since the belt reserves it when it loads the
        /// item dropped on its tile.
        /// </summary>
        public override System.Collections.IEnumerator TaskExecute(ActorCC actor, float level){
            yield return null;
            this.Free(item);
            actor.GetComponent<CarryCC>().Drop(belt.tile);
        }

        public void OnBeforeSerialize()
        {
            SerializationUtil.MonoBehaviourToString(belt, ref _belt);
            SerializationUtil.GameObjectToString(item, ref _item);
        }

        /// <summary>
        /// Injection happens immediately, but the belt and the item are resolved by the delayed
        /// callback.
        /// </summary>
        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToGameObject(_item, ref item);
            SerializationUtil.StringToMonoBehaviour(_belt, ref belt);
        }
    }
}
