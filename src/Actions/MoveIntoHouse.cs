/*
 * An actor spends a fixed four seconds in this pooled action, then has its Housing need fulfilled
 * and is registered as an inhabitant of the target house. The house is the action's only claimed
 * resource and its gizmo target. For saving, the house reference is written to a string. It is
 * turned back into the component in a delayed callback that is scheduled after deserialization,
 * once injection has run again.
 */
using UnityEngine;
using Zenject;
using System.Collections;
using System.Collections.Generic;

namespace Actions
{
    [System.Serializable]
    public class MoveIntoHouse : AbstractAction, ISerializationCallbackReceiver
    {
        public HouseCC house;
        [SerializeField]
        private string _house;

        [Inject]
        Pool poolInstance;

        public override GameObject gizmoObject() { return house?.gameObject; }

        public override float Duration()
        {
            return 4.0f;
        }

        public override string Animation()
        {
            return "Dance";
        }

        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public class Pool : MemoryPool<MoveIntoHouse>
        {
        }

        public MoveIntoHouse Init(HouseCC _house)
        {
            house = _house;
            return this;
        }

        public override void RequestResources(List<object> Resources)
        {
            Resources.Add(house);
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            yield return new WaitForSeconds(Duration());

            if (actor != null)
            {
                actor.needCollection.Get("Housing").Fulfill(100);

                // The cast to object bypasses UnityEngine.Object's overloaded equality, so only a
                // true null reference stops here. Housing has already been fulfilled either way.
                if ((object)house == null) yield break;

                house.AddInhabitant(actor);
            }
        }


        #region serialization

        public void OnBeforeSerialize()
        {
            SerializationUtil.MonoBehaviourToString(house, ref _house);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);

            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToMonoBehaviour(_house, ref house);
        }
        #endregion serialization

    }

}
