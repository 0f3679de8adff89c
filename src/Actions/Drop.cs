/*
 * Pooled two-second action in which an actor puts down what it carries on a tile, optionally at an
 * exact position. Init fills in the tile, item, position and logistics flag. TaskExecute calls the
 * actor's CarryCC.Drop and fires a "Drop" sound event. Finish then closes a logistics segment when
 * the drop came from the logistics system. On save the tile is stored as a Vector3 and the item as
 * a string; on load the tile is looked up at once, while the item lookup is scheduled for later.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System.Collections.Generic;

namespace Actions {
    [System.Serializable]
    public class Drop : AbstractAction, ISerializationCallbackReceiver {
        public Tile tileToDropOn;
        public Vector3? exactPosition;
        public GameObject item;
        public bool fromLogisticsSystem;
        public class Pool : MemoryPool<Drop> {}
        [Inject] Actions.Drop.Pool poolInstance;
    
        [Inject] TileManager tileManager;
        [Inject] Signal.SoundEvent soundEvent;
        [Inject] LogisticsJobManager logisticsJobManager;
        
        [SerializeField] Vector3 _tile;
        [SerializeField] string _item;

        public override float Duration()
        {
            return 2.0f;
        }

        public override string Animation()
        {
            return "Idle";
        }
        
        /// <summary>
        /// Reset runs before the instance goes back to the injected pool.
        /// </summary>
        public override void Despawn() {
            Reset();
            poolInstance.Despawn(this);
        }

        public Drop Init(Tile _tileToDropOn, GameObject _item, Vector3? _exactPosition = null, bool _fromLogisticsSystem = false) {
            this.tileToDropOn = _tileToDropOn;
            this.exactPosition = _exactPosition;
            this.fromLogisticsSystem = _fromLogisticsSystem;
            this.item = _item;
            return this;
        }

        public override void RequestResources(List<object> Resources) {
            Resources.Add(tileToDropOn);
            Resources.Add(item);
        }
        
        public override System.Collections.IEnumerator TaskExecute(ActorCC actor, float level){
            // A missing actor ends the task at once, before any drop or sound.
            if(actor == null) yield break;
            actor.GetComponent<CarryCC>().Drop(this.tileToDropOn, exactPosition);
            soundEvent.Fire("Drop", actor.gameObject);
            yield return null;
        }
        
        public override void Finish(ActorCC actor)
        {
            base.Finish(actor);
            // base.Finish runs first, and only drops built with _fromLogisticsSystem set to true
            // report the item and tile to the logistics job manager.
            if(fromLogisticsSystem){
                logisticsJobManager.FinalizeSegment(item, tileToDropOn);
            }
        }
        
        public void OnBeforeSerialize()
        {
            _tile = tileToDropOn;
            SerializationUtil.GameObjectToString(item, ref _item);
        }

        public void OnAfterDeserialize()
        {
            // Injection has to come first because tileManager is used on the next line.
            ExtInjection.Inject(this);
            tileToDropOn = tileManager.Get(_tile);
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToGameObject(_item, ref item);
        }
    }
}
