/*
 * Pooled action in which an actor waits two seconds, then destroys a food object through
 * ObjectDestroyer and fulfils the actor's "Food" need by 100. The food is the only requested
 * resource. On save the food is stored as a string, and it is turned back into a GameObject by a
 * callback scheduled after deserialization.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System.Collections.Generic;

namespace Actions {
    [System.Serializable]
    public class Eat : AbstractAction, ISerializationCallbackReceiver {
        public class Pool : MemoryPool<Eat> {}
        [Inject] Actions.Eat.Pool poolInstance;
        
        public GameObject food;
        
        [Inject] ObjectDestroyer objectDestroyer;

        [SerializeField] string _food;

        public override float Duration()
        {
            return 2.0f;
        }

        public override string Animation()
        {
            return "Idle";
        }
        
        public override Vector3 gizmoPosition()
        {
            // Returns Vector3.zero once the food is gone.
            return this.food != null ? this.food.transform.position : Vector3.zero;
        }
        
        public override void Despawn() {
            Reset();
            poolInstance.Despawn(this);
        }

        public Eat Init(GameObject _food) {
            this.food = _food;
            return this;
        }

        public override void RequestResources(List<object> Resources) {
            Resources.Add(food);
        }
        
        public override System.Collections.IEnumerator TaskExecute(ActorCC actor, float level){
            // The wait comes before the checks, so food destroyed or an actor removed during the
            // two seconds ends the task with nothing eaten and no need fulfilled.
            yield return new WaitForSeconds(Duration());

            if(food == null || actor == null) yield break;
            objectDestroyer.Destroy(food);
            actor.needCollection.Get("Food").Fulfill(100f);

            yield return null;
        }
        
        public void OnBeforeSerialize()
        {
            SerializationUtil.GameObjectToString(food, ref _food);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToGameObject(_food, ref food);
        }
    }
}
