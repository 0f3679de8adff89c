/*
 * Base state machine for crane jobs. A job starts in MOVETOPICKUP unless a subclass sets another
 * state, and each arrival of the crane makes OnFinish advance it one step. Arriving at the pickup
 * runs OnBegin and sends the crane to the target tile; arriving at the target runs OnEnd and marks
 * the job FINISHED. Subclasses hook into OnBegin, OnEnd and GetTarget.
 */
using System;
using UnityEngine;
using Zenject;

namespace Depot
{
    [Serializable]
    public abstract class AbstractCraneJob
    {
        public CraneState craneState;
        public DepotCrane crane;
        public Tile targetTile;
        public Tile fromTile;

        [Inject]
        protected TileManager tileManager;

        public AbstractCraneJob(DepotCrane crane, Tile targetTile)
        {
            // Injection runs first so that derived constructors can already use tileManager, as
            // DepotCraneTransportJob does.
            ExtInjection.Inject(this);
            this.crane   = crane;
            this.targetTile = targetTile;
        }

        internal bool IsFinished()
        {
            return this.craneState == CraneState.FINISHED;
        }

        internal void OnFinish()
        {
            if(this.crane == null)
            {
                return;
            }
            // OnFinish leaves a cancelled job unchanged, so it never reaches FINISHED this way.
            if (this.craneState == CraneState.CANCELLED)
            {
                return;
            }
            if(this.craneState == CraneState.MOVETOPICKUP)
            {
                this.OnBegin();
                this.crane.MoveToTarget(this.targetTile);
                this.craneState = CraneState.MOVETOTARGET;
            }
            else if (this.craneState == CraneState.MOVETOTARGET)
            {
                this.OnEnd();
                this.craneState = CraneState.FINISHED;
            }
            else
            {
                throw new Exception("Finishing twice");
            }
        }

        protected virtual void OnBegin() { }

        protected virtual void OnEnd() { }

        internal virtual Vector3 GetTarget()
        {
            return this.targetTile;
        }

        public enum CraneState
        {
            MOVETOPICKUP,
            MOVETOTARGET,
            FINISHED,
            CANCELLED
        }
    }
}
