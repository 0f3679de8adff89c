/*
 * Turns an actor's needs into mood states. For needs named Sleep, Drink, Food, Social or Housing,
 * Init adds a +1 and a −1 state. Closures check each state's condition live against the need or
 * the house. Score sums the effects of the active states. ToString gives one localized,
 * icon-tagged line per active state, then the actor's speed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class ActorState {
	public string name;
	public Func<bool> isActive;
	public int effect;

	public ActorState(string _name, int _effect, Func<bool> _isActive)
	{
		name = _name;
		isActive = _isActive;
		effect = _effect;
	}
}

public class ActorStateCollection : List<ActorState> {
	[Inject] Localization localization;
	[Inject] IconParser iconParser;
	ActorCC actor;

	public ActorStateCollection() : base() {
	}

	public ActorStateCollection Init(ActorCC _actor) {
		actor = _actor;
		// Needs must already be built; SetFaction creates them before this call.
		var needs = actor.needCollection.needs;
		// Needs with other names add no states, and a repeated name adds its pair again.
		foreach (var need in needs) {
            if (need.needtype.name == "Sleep") {
                // Between criticalBelow and lowBelow neither state is active. With lowBelow 0.5
                // and criticalBelow 0.2, a fulfillment of 0.3 adds nothing and 0.6 gives Rested.
                Add(new ActorState("Rested", 1, () => need.fulfillment > need.needtype.lowBelow));
                Add(new ActorState("Tired", -1, () => need.fulfillment < need.needtype.criticalBelow));
            }
            if (need.needtype.name == "Drink") {
                Add(new ActorState("Hasdrunk", 1, () => need.fulfillment > need.needtype.lowBelow));
                Add(new ActorState("Thirsty", -1, () => need.fulfillment < need.needtype.criticalBelow));
            }
            if (need.needtype.name == "Food") {
                Add(new ActorState("Saturated", 1, () => need.fulfillment > need.needtype.lowBelow));
                Add(new ActorState("Hungry", -1, () => need.fulfillment < need.needtype.criticalBelow));
            }
            if (need.needtype.name == "Social") {
	    		Add(new ActorState("Hasinteracted", 1, () => need.fulfillment > need.needtype.lowBelow));
		    	Add(new ActorState("Notinteracted", -1, () => need.fulfillment < need.needtype.criticalBelow));
		    }
            if (need.needtype.name == "Housing") {
	    		// These two are exact opposites, so housing always contributes +1 or −1.
	    		Add(new ActorState("Housed", 1, () => actor.house != null));
		    	Add(new ActorState("Nohouse", -1, () => actor.house == null));
	    	}
		}
		return this;
	}

	public override string ToString() {
		var s = string.Empty;
		foreach (var state in this.Where(x => x.isActive()))
		{
			// An effect of zero is shown as happy.
			string i = state.effect >= 0 ? "#happy" : "#unhappy";
			var t = localization.Get("ActorState." + state.name);
			s += iconParser.Parse(i + " " + t) + "<br>";
		}
		if (actor != null && actor.workSystem != null) {
			s += "#stats Speed: "  + actor.workSystem.GetSpeed() + "<br>";
		}
		return s;
	}

	public int Score {
		get {
			// For example, active Rested (+1), Hungry (−1) and Nohouse (−1) sum to −1.
			return this.Where(s => s.isActive()).Select(s => s.effect).Sum();
		}
	}
}
