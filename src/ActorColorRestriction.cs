/*
 * Keeps a per-actor list of tile color ids that limits where the actor may go. An actor may access
 * a tile only if the tile belongs to the actor's faction and either the list is empty or it holds
 * the tile's color. Toggle checks the id, changes the list and fires the assignment-changed
 * signal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

[Serializable]
[Bind(Bind.From.New, Bind.As.Single)]
public class ActorColorRestriction {

	[SerializeField] List<int> colors = new List<int>();
	[Inject] TileManager tileManager;
	[Inject] Signal.SettlerColorAssignmentChanged assignmentChanged;

	ActorColorRestriction() {
		// New instances start limited to color 0.
		colors.Add(0);
	}
	internal bool ColorIsActive(int v) {
		return colors.Contains(v);
	}

	internal bool AnyColorSpecified() {
		return colors.Count > 0;
	}
	public bool CanAccess(ActorCC actor, MonoBehaviour mb) {
		return CanAccess(actor, tileManager.Get(mb));
	}

    public bool CanAccess(ActorCC actor, GameObject go) {
        return CanAccess(actor, tileManager.Get(go));
	}

	public bool CanAccess(ActorCC actor, Tile t) {
		if (t == null) return false;
		// An empty list means no color limit. With colors {0,2}, a same-faction tile of color 1 is
		// refused.
		return actor.faction == t.faction && (colors.Count == 0 || colors.Contains(t.color));
	}

	public void Toggle(int c) {
		// Only ids 0 through 4 are accepted.
		if (c < 0 || c > 4) throw new ArgumentException("Invalid color " + c);
		colors.Toggle(c);
		assignmentChanged.Fire();
	}
}
