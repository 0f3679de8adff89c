using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// type is NonSerialized, so after deserialization it stays null until Init runs again.
/// </summary>
[Serializable]
public class WorldObjectController<T> : MetaWorldObjectController where T : ComponentInfo {
	[NonSerialized]
	public T type;

	// dependency injected componenents
	[Inject]
	protected TileManager tileManager;

	[Inject]
	protected VoxelModel voxelModel;

	[Inject]
	private ReactiveCollection<ActorCC> actorCollection;

	/// <summary>
	/// Overrides should call this base so that type is set before anything reads it.
	/// </summary>
	public virtual void Init(T _type) {
		type = _type;
	}

    // Return true if the specified object is within range of this object
    public bool Visible(MonoBehaviour mb) {
        // Dist2 is compared against 100, so if it is a squared distance the range is 10 units.
        return (mb.gameObject.Dist2(gameObject) <= 100);
    }

    // Returns an IEnumerable to all living actors within range of this object
    public IEnumerable<ActorCC> VisibleActors() {
        return actorCollection.Where(ActorCC.Alive).Where(Visible);
    }

    private bool IsMe(ActorCC ac) {
        return ac != this && faction.isFriendly(ac.faction);
    }
}
