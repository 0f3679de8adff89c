/*
 * Boarding action: loads the actor's GameObject into the ship's passenger hold, then yields a
 * single frame; it reserves no resources.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Actions
{
    
    [Serializable]
    public class Board : AbstractAction {

		public override float Duration() { return 2.0f; }
		public override string Animation() { return "Idle"; }

	    public override IEnumerator TaskExecute(ActorCC actor, float level)
	    {
            ShipCC.instance.passengerHold.Load(actor.gameObject);
	        yield return null;
        }
    }

}
