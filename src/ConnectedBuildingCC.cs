/*
 * Treats buildings of the same kind on neighbouring tiles as a chain, with front and back taken
 * from each unit's rotation; GetAll walks forward to the head and then collects every unit behind
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConnectedBuildingCC<T> : BuildingCC<T> where T : BuildingInfo {

	public ConnectedBuildingCC<T> attachedTo {
		get {
			return AttachedInDirection(Vector3.forward);
		}
	}

	public ConnectedBuildingCC<T> attachedFrom {
		get {
			return AttachedInDirection(Vector3.back);
		}
	}

	public ConnectedBuildingCC<T> AttachedInDirection (Vector3 dir) {
		var tile = tileManager.Get(gameObject, transform.rotation * dir);
		if (tile == null) {
			return null;
		}
		return tile.stuffOnTile.Select(s => s.GetComponent<ConnectedBuildingCC<T>>()).NotNull().FirstOrDefault();
	}

	public ConnectedBuildingCC<T> GetHead () {
		return attachedTo?.GetHead() ?? this;
	}

	public IEnumerable<ConnectedBuildingCC<T>> GetAll () {
		return GetHead().GetUnitsBehind();
	}

	/// <summary>
	/// Recurses backward first, so the rearmost unit comes first and this unit last; a lone unit
	/// yields just itself.
	/// </summary>
	public IEnumerable<ConnectedBuildingCC<T>> GetUnitsBehind () {
		if (attachedFrom != null) {
			return attachedFrom.GetUnitsBehind().Concat(new ConnectedBuildingCC<T>[] { this });
		}
		return new ConnectedBuildingCC<T>[] { this };
	}
}
