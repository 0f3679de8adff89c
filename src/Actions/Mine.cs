/*
 * Has an actor work a mining job on a target object, repeating a hit cycle synced to the actor's
 * animation clock and then handing over to MiningJobCC.Mine, whose returned task, if any, is
 * queued. One Init overload creates a MiningJobCC component on the target through the DI container
 * and sets it up from the object's mineable info; the other takes an existing job. An optional
 * stockpile tile is requested as a resource and passed along. On save the tile is stored as a
 * Vector3 and the job as a string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;
using Zenject;

namespace Actions {
    [System.Serializable]
    public class Mine : AbstractAction, ISerializationCallbackReceiver {

        public MiningJobCC miningjob;
        public Tile stockpiletile;

        [Inject] PlayerSettings playerSettings;
        [Inject] TileManager tileManager;
        [Inject] DiContainer diContainer;
        [Inject] Signal.ParticleColorEvent particleEvent;
        [Inject] Signal.SoundEvent soundEvent;

        [SerializeField] string _miningjob;
        [SerializeField] Vector3 _tile;

        public class Pool : MemoryPool<Mine> {}
        [Inject] Actions.Mine.Pool poolInstance;
        
        public override float Duration()
        {
            return 1.5f*10f;
        }

        public override string Animation()
        {
            return "Work";
        }

        /// <summary>
        /// Unlike the other actions' Despawn, this one also clears the job and tile references
        /// before returning to the pool.
        /// </summary>
        public override void Despawn() {
            Reset();
            this.miningjob = null;
            this.stockpiletile = null;
            poolInstance.Despawn(this);
        }

        public override GameObject gizmoObject()
        {
            return this.miningjob == null ? null : this.miningjob.gameObject;
        }

        public Mine Init(GameObject _go, Tile _stockpiletile = null) {
            // Each call adds a new MiningJobCC component to _go.
            var miningjob = diContainer.InstantiateComponent<MiningJobCC>(_go);
            miningjob.Init(_go.GetObjectType().mineableInfo);
            Init(miningjob);

            this.stockpiletile = _stockpiletile;
            return this;
        }
        
        public Mine Init(MiningJobCC _miningjob) {
            this.miningjob = _miningjob;
            return this;
        }
        
        public override void RequestResources(List<object> Resources) {
            // The job is requested only while it and its GameObject exist, and a null tile adds
            // nothing.
            if(miningjob != null && miningjob.gameObject != null){
                Resources.Add(miningjob);
                Resources.Add(miningjob.gameObject);
            }
            if(stockpiletile != null){
                Resources.Add(stockpiletile);
            }
        }
        
        public override IEnumerator TaskExecute(ActorCC actor, float level){

            if(miningjob == null || actor == null || miningjob.gameObject == null) yield break;
            
            // Turns the actor to face the job using local positions, with world up as the up axis.
            actor.transform.localRotation = Quaternion.LookRotation(miningjob.transform.localPosition - actor.transform.localPosition, Vector3.up);
            
            // The cycle count comes from EffectiveDuration(level), which is evaluated again on
            // each pass.
            for (int i = 0; i < EffectiveDuration(level); i++) {
                AnimationController ac = actor.GetComponent<AnimationController>();

                // Each cycle waits for the animation clock's sync with argument 2, then rechecks
                // that the job and actor survived.
                yield return ac.clockSignal.WaitForSync(2);

                if(miningjob == null || actor == null || miningjob.gameObject == null) yield break;

                ObjectType type = null;
                // The type is looked up only for objects in MetaRepository; otherwise the particle
                // event receives a null type.
                if (MetaRepository.Dict.ContainsKey(miningjob.gameObject))
                    type = miningjob.gameObject.GetObjectType();
                
                particleEvent.Fire("MiniMineParticleSystem", miningjob.gameObject.transform.position + Vector3.up * 0.25f , type);

                //make sound
                MakeSound(actor);
                
                // Each hit sets a fixed reduced scale on the object, points the job's waiter at
                // the next clock frame, and runs HitAnimation only when the HitAnimations setting
                // is on.
                miningjob.gameObject.transform.localScale = Vector3.one * 0.9166667f;
                
                miningjob.waiter = ac.clockSignal.WaitForFrame();
                if((bool) playerSettings.HitAnimations) miningjob.StartCoroutine (miningjob.HitAnimation());
            }
            
            if(miningjob == null || actor == null) yield break;
    
            // The stockpile tile is freed before MiningJobCC.Mine receives it.
            if(stockpiletile != null) this.Free(stockpiletile);

            Task nextmine = miningjob.Mine(actor, stockpiletile);
            if(nextmine != null){
                actor.workSystem.QueueTask(nextmine);
            }
        }
        
        /// <summary>
        /// Chooses the sound by object type: trees play MineWood, stone plays MineStone, crops play
        /// Harvest, and anything else plays MineStone. No sound plays when the object is not in
        /// MetaRepository.
        /// </summary>
        private void MakeSound(ActorCC actor)
        {
            if (MetaRepository.Dict.ContainsKey(miningjob.gameObject))
            {
                if (miningjob.GetObjectType().IsTree)
                {
                    soundEvent.Fire("MineWood", actor.gameObject);
                }
                else if (miningjob.GetObjectType().IsStone)
                {
                    soundEvent.Fire("MineStone", actor.gameObject);
                }
                else if (miningjob.GetObjectType().IsCrop)
                {
                    soundEvent.Fire("Harvest", actor.gameObject);
                }
                else
                {
                    soundEvent.Fire("MineStone", actor.gameObject);
                }
            }
        }

        public void OnBeforeSerialize()
        {
            // _tile is written only when there is a tile, so a null tile leaves the previous value
            // in place.
            if(this.stockpiletile != null)
                this._tile = stockpiletile;
            
            SerializationUtil.MonoBehaviourToString(miningjob, ref _miningjob);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            
            // A zero _tile is read as having no stockpile tile.
            if(_tile != Vector3.zero)
                this.stockpiletile = tileManager.Get(this._tile);
            
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToMonoBehaviour(_miningjob, ref miningjob);
        }
    }
}
