/*
 * A static registry of which owner reserved which object, plus a timed block list; only Clear
 * resets it. _Add records owners and _Free drops reservations. Block keeps an object unavailable
 * until CheckUnblock runs after its release time. Available needs an object to be neither reserved
 * nor blocked, and ColorFor maps the same state to a color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReservedResources {
	
	private static Dictionary<object,object> reserved=new Dictionary<object, object>();
	private static List<object> blocked = new List<object>();
	/// <summary>
	/// Time.time at which each blocked object may be released, kept in step with blocked.
	/// </summary>
	private static Dictionary<object, float> unblockTime = new Dictionary<object, float>();

	private static Color cReserved = new Color(0, 1, 0, 0.75f);
	private static Color cBlocked = new Color(1, 0, 0, 0.75f);
	private static Color cIdle = new Color(0, 0, 0, 0f);

	/// <summary>
	/// Blocking an already blocked object does nothing and does not extend its time. With the
	/// default of 3 at Time.time 10, the release happens on the first CheckUnblock after 13.
	/// </summary>
	public static void Block(object objectToBlock, float blocktime=3) {
		if (objectToBlock == null)
			throw new NullReferenceException("objectToBlock");
		if (!blocked.Contains(objectToBlock)) {
			blocked.Add(objectToBlock);
			unblockTime.Add(objectToBlock, Time.time + blocktime);
		}
	}

	internal static Color ColorFor(object t) {
		// Reserved wins over blocked when an object is in both.
		if (reserved.ContainsKey(t))
			return cReserved;
		if (blocked.Contains(t))
			return cBlocked;
		return cIdle;
	}

	/// <summary>
	/// A null entry throws after earlier entries are already reserved. A clash keeps the first
	/// owner and logs an error, except that two AbstractAction owners clash silently.
	/// </summary>
	public static void _Add(object owner, params object[] gos) {
		foreach (var go in gos) {
			if (go == null)
				throw new NullReferenceException("go");
			if (!reserved.ContainsKey(go)) {
				reserved.Add(go, owner);
			}
			else {
				// Both sides are typed object, so this compares references.
				if (reserved[go] != owner)
					if (reserved[go] is Actions.AbstractAction && owner is Actions.AbstractAction) {
					}
					else {
						Debug.LogError(
						$"Object {go} already reserved by {reserved[go]}@{reserved[go].GetHashCode()} but {owner}@{owner.GetHashCode()} tries to grab it.");
					}
			}
		}
	}
	public static bool Available(object go) {
		return !reserved.ContainsKey(go) && !blocked.Contains(go);
	}
	public static object ReservedBy(object go) {
		return !reserved.ContainsKey(go) ? null : reserved[go];
    }
	
	/// <summary>
	/// owner is never compared, so this frees the given objects whoever holds them.
	/// </summary>
	public static void _Free(object owner, params object[] gos) {
		foreach (var go in gos.NotNull()) {
			if (reserved.ContainsKey(go))
				reserved.Remove(go);
		}
	}

	/// <summary>
	/// Returns the owner if it is a GameObject, or the owning MonoBehaviour's game object; any
	/// other owner gives null.
	/// </summary>
	internal static GameObject ReservedByGameObject(object go) {
		if (reserved.ContainsKey(go)) {
			var obj = reserved[go];
			if (obj is GameObject)
				return obj as GameObject;
			if (obj is MonoBehaviour)
				return (obj as MonoBehaviour).gameObject;
		}
		return null;
	}

	public static void CheckUnblock() {
		// Loops over a copy, since entries are removed from blocked inside the loop.
		var blocks = blocked.ToList();
		foreach (var block in blocks) {
			// Strictly less than, so an object is still blocked at exactly its release time.
			if(unblockTime[block]<Time.time) {
				blocked.Remove(block);
				unblockTime.Remove(block);
			}
		}
	}

	internal static void Clear() {
		reserved.Clear();
		blocked.Clear();
		unblockTime.Clear();
	}

	/// <summary>
	/// Only logs null or destroyed keys and owners; it removes nothing.
	/// </summary>
	internal static void CheckForNull() {
		
		foreach (var item in reserved) {
			if (Dead(item.Key) || Dead(item.Value)) Debug.LogError($"Null or destroyed entry in ReservedResources.reserved: {item.Key} by {item.Value}");
		}
		foreach (var b in blocked) {
			if (Dead(b)) Debug.LogError("Null or destroyed entry in ReservedResources.blocked");
		}
		foreach (var item2 in unblockTime) {
			if (Dead(item2.Key)) Debug.LogError("Null or destroyed entry in ReservedResources.unblockTime");
		}
	}

	private static bool Dead(object o) {
		// A destroyed Unity object equals null only through UnityEngine.Object's overloaded ==,
		// which a plain object null check misses.
		return o == null || (o is UnityEngine.Object u && u == null);
	}
}
