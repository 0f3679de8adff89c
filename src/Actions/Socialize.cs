/*
 * A pooled action in which an actor sits in a seat of a social building for ten seconds.
 * Afterwards its Social need is fulfilled, if that need exists and the building is still there.
 * Only the seat is claimed as a resource, and the building supplies the gizmo position. On save,
 * the seat is stored as its index in the building's seat list and the building as a string. Both
 * are resolved in a delayed callback after re-injection, the building first, because the seat
 * lookup needs it.
 */
using UnityEngine;
using Zenject;
using System.Collections;
using System.Collections.Generic;

namespace Actions
{
    [System.Serializable]
    public class Socialize : AbstractAction, ISerializationCallbackReceiver
    {
        public SocialBuildingCC socialBuilding;
        public BuildingCC<SocialBuildingInfo>.Seat seat;

        [SerializeField]
        private string _socialBuilding;
        [SerializeField]
        private int _seatnum;

        [Inject]
        Pool poolInstance;

        public override Vector3 gizmoPosition() { return socialBuilding != null ? socialBuilding.gameObject.transform.position : Vector3.zero; }

        public override float Duration()
        {
            return 10.0f;
        }

        public override string Animation()
        {
            return "Sit";
        }

        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public class Pool : MemoryPool<Socialize>
        {
        }

        public Socialize Init(SocialBuildingCC _socialBuilding, BuildingCC<SocialBuildingInfo>.Seat _seat)
        {
            socialBuilding = _socialBuilding;
            seat = _seat;
            return this;
        }

        public override void RequestResources(List<object> Resources)
        {
            Resources.Add(seat);
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            yield return new WaitForSeconds(Duration());

            if (actor != null && socialBuilding != null)
            {
                actor.needCollection.Get("Social")?.Fulfill(100);
            }
        }

        #region serialization

        public void OnBeforeSerialize()
        {
            // IndexOf returns -1 for a seat that is not in the list, so the seat must belong to
            // this building for the index to restore.
            this._seatnum = socialBuilding.Seats.IndexOf(seat);
            SerializationUtil.MonoBehaviourToString(socialBuilding, ref _socialBuilding);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);

            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToMonoBehaviour(_socialBuilding, ref socialBuilding);
            this.seat = socialBuilding.Seats[_seatnum];
        }
        #endregion serialization

    }

}
