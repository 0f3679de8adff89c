/*
 * Moves one item with a depot crane: it picks the item up where it lies and drops it on a target
 * tile. The constructor records the item's origin tile and reserves the item for the target until
 * OnEnd frees it. After loading from a save the job is always cancelled, and a job caught
 * mid-carry first drops its item back on the tile it came from.
 */
using System;
using UnityEngine;
using Zenject;

namespace Depot
{
    [Serializable]
    public class DepotCraneTransportJob : AbstractCraneJob, ISerializationCallbackReceiver
    {
        public GameObject itemToTransport;

        [SerializeField]
        private string _itemToTransport;

        [SerializeField]
        private Vector3 _fromTile;

        public DepotCraneTransportJob(DepotCrane crane, GameObject itemToTransport, Tile targetTile) : base(crane, targetTile)
        {
            this.itemToTransport = itemToTransport;
            this.fromTile = this.tileManager.Get(itemToTransport);
            ExtGameObject.Reserve(this, this.itemToTransport, this.targetTile);
        }

        protected override void OnEnd()
        {
            ExtGameObject.Free(this, itemToTransport, targetTile);
            this.crane.DropOff(this.targetTile);
        }

        protected override void OnBegin()
        {
            this.crane.Load(itemToTransport);
        }

        internal override Vector3 GetTarget()
        {
            if (craneState == AbstractCraneJob.CraneState.MOVETOPICKUP)
            {
                // The pickup leg follows the item's current position rather than the position of a
                // tile.
                return itemToTransport.transform.position;
            }
            else
            {
                return this.targetTile;
            }
        }

        public virtual void OnBeforeSerialize()
        {
            if(this.fromTile != null)
            {
                // The origin is saved as a position, and after loading tileManager turns it back
                // into a tile.
                this._fromTile = this.fromTile;
            }
            SerializationUtil.GameObjectToString(this.itemToTransport, ref this._itemToTransport);
            Debug.Log("222 = " + 222);
        }

        public virtual void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            Debug.Log("111 = " + 111);
            if(this.craneState == AbstractCraneJob.CraneState.MOVETOTARGET)
            {
                // In MOVETOTARGET the crane was already holding the item, so the saved origin
                // position is used to put the item back on its origin tile.
                this.fromTile = this.tileManager.Get(this._fromTile);
                this.targetTile = this.fromTile;
                SerializationUtil.StringToGameObject(this._itemToTransport, ref this.itemToTransport);
                Debug.Log(string.Format("revert {0} to {1}.", this.itemToTransport, this.fromTile));
                this.fromTile.ProcessDrop(itemToTransport);
            }
            this.craneState = AbstractCraneJob.CraneState.CANCELLED;
        }
    }
}
