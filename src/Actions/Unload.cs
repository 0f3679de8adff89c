/*
 * A pooled action that unloads one cargo type from the ship singleton. Requesting resources marks
 * that cargo as planned for unload. Execution waits, plays a sound and asks the ship to unload,
 * and any task the ship returns is queued on the actor. Cancel reverses the plan mark. Only the
 * cargo type name and the marked flag are saved, and the type is looked up again by name after
 * re-injection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenject;

namespace Actions
{
    [System.Serializable]
    public class Unload : AbstractAction, ISerializationCallbackReceiver
    {
        [Inject]
        ObjectTypeRepo objectTypeRepo;

        [Inject]
        Signal.SoundEvent soundEvent;

        private ObjectType type;
        [SerializeField] private string _type;
        /// <summary>
        /// This flag is serialized so the plan mark is made at most once per action, across
        /// repeated RequestResources calls and saves.
        /// </summary>
        [SerializeField] private bool marked;

        [Inject]
        Pool poolInstance;


        public override float Duration()
        {
            return 1.0f;
        }

        public override string Animation()
        {
            return "Work";
        }

        public override GameObject gizmoObject() { return null; }

        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public class Pool : MemoryPool<Unload>
        {
        }

        public Unload Init(ShipCC _ch, ObjectType _type)
        {
            type = _type;
            marked = false;
            return this;
        }

        public override void RequestResources(List<object> Resources)
        {
            if (!marked)
            {
                ShipCC.instance.cargoHold.Get(type).MarkUnloadAsPlanned();
                marked = true;
            }
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            // The wait shrinks as level grows: level 2 gives 0.5 seconds. Level must be positive.
            yield return new WaitForSeconds(Duration() / level);

            if (actor == null)
            {
                yield break;
            }

            soundEvent.Fire("Unload", actor.gameObject);
            Task relatedTask = ShipCC.instance.TryUnloadCargo(actor.gameObject, type);
            if (relatedTask != null)
            {
                actor.workSystem.QueueTask(relatedTask);
            }

            yield return null;   
        }

        public override void Cancel(ActorCC actor)
        {
            ShipCC.instance.cargoHold.Get(type).CancelMarkUnloadAsPlanned();
        }


        #region serialization

        public void OnBeforeSerialize()
        {
            _type = type.name;
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            
            type = objectTypeRepo.Get(_type);
        }
        #endregion serialization
    }

}
