/*
 * A pooled, immediate action that hands a target GameObject to the acting actor's CarryCC. Init
 * stores the object, which is also claimed as the resource and shown as the gizmo. Execution exits
 * without effect when the actor or the object is null, and Unity's overloaded null check also
 * catches destroyed objects. The object is saved as a string and resolved back after
 * deserialization through a delayed callback, after re-injection.
 */
using UnityEngine;
using Zenject;
using System.Collections;
using System.Collections.Generic;

namespace Actions
{
    [System.Serializable]
    public class Pickup : AbstractAction, ISerializationCallbackReceiver
    {
        public GameObject objectToPickUp;
        [SerializeField]
        private string _objectToPickUp;

        [Inject]
        Pool poolInstance;

        public override GameObject gizmoObject()
        {
            return objectToPickUp;
        }

        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public class Pool : MemoryPool<Pickup>
        {
        }

        public Pickup Init(GameObject _objectToPickUp)
        {
            objectToPickUp = _objectToPickUp;
            return this;
        }

        public override void RequestResources(List<object> Resources)
        {
            Resources.Add(objectToPickUp);
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            if (actor == null)
            {
                yield break;
            }

            if (objectToPickUp == null)
            {
                yield break;
            }

            // Any LoadingJobCC component is destroyed before the carry begins. Unity's Destroy
            // takes effect at the end of the frame, not immediately.
            var ljob = objectToPickUp.GetComponent<LoadingJobCC>();
            if (ljob != null)
            {
                GameObject.Destroy(ljob);
            }

            actor.GetComponent<CarryCC>().Pickup(objectToPickUp);
            yield return null;
        }


        #region serialization

        public void OnBeforeSerialize()
        {
            SerializationUtil.GameObjectToString(objectToPickUp, ref _objectToPickUp);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);

            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToGameObject(_objectToPickUp, ref objectToPickUp);
        }
        #endregion serialization

    }

}
