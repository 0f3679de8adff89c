/*
 * Turns references to game objects, behaviours and zones into names for saving, and turns names
 * back into references by looking them up in MetaRepository.GoDict. Every method writes its result
 * through a ref parameter. A null reference becomes an empty string. When loading, a null or empty
 * name leaves the target unchanged, and names that can't be found are logged.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public static class SerializationUtil
{
	public static void GameObjectToString(GameObject gameObject, ref string rep)
	{
		if (gameObject != null)
		{
			rep = gameObject.name;
		}
		else
		{
			rep = string.Empty;
		}
	}

	public static void MonoBehaviourToString(MonoBehaviour behaviour, ref string rep)
	{
		if (behaviour != null && behaviour.gameObject != null)
		{
			rep = behaviour.gameObject.name;
		}
		else
		{
			rep = string.Empty;
		}
	}

	public static void ZoneToString(ZoneCC zone, ref string rep)
	{
		if (zone != null)
		{
			rep = zone.name;
		}
		else
		{
			rep = string.Empty;
		}
	}

	public static void GameObjectListToString(IEnumerable<GameObject> gameObjects, ref List<string> rep)
	{
		// Null objects and objects with a null name are dropped, so the result can be shorter than
		// the input.
		rep = (from go in gameObjects where go != null && go.name != null select go.name).ToList();
	}

	public static void MonoBehaviourListToString(IEnumerable<MonoBehaviour> behaviours, ref List<string> rep)
	{
		var gameObjects = from mb in behaviours.NotNull() select mb.gameObject;
		GameObjectListToString(gameObjects, ref rep);
	}

	/// <summary>
	/// If the name is null or empty, gameObject keeps its old value; a name that isn't found is
	/// logged and gameObject takes the lookup's result.
	/// </summary>
	public static void StringToGameObject(string rep, ref GameObject gameObject)
	{
		if (rep != null && rep != string.Empty)
		{
			gameObject = MetaRepository.GoDict.SafeGetByKey(rep);
			if (gameObject == null)
			{
				Debug.LogError(string.Format("Object of name {0} not found.", rep));
			}
		}
	}

	public static void StringToMonoBehaviour<T>(string rep, ref T behaviour) where T : MonoBehaviour
	{
		if (rep != null && rep != string.Empty)
		{
			var gameObject = MetaRepository.GoDict.SafeGetByKey(rep);
			if (gameObject == null)
			{
				Debug.LogError(string.Format("Object of name {0} not found.", rep));
			}
			if (gameObject != null)
			{
				behaviour = gameObject.GetComponent<T>();
				if (behaviour == null)
				{
					Debug.LogError(string.Format("Object {0} misses desired behavior.", rep));
				}
			}
		}
	}

	public static void StringToGameObjectList(List<string> rep, ref List<GameObject> gameObjects)
	{
		// Builds a new list on each call; names that aren't found are logged and left out, and the
		// rest keep their order.
		gameObjects = new List<GameObject>();
		foreach (var r in rep)
		{
			var gameObject = MetaRepository.GoDict.SafeGetByKey(r);
			if (gameObject == null)
			{
				Debug.LogError(string.Format("Object of name {0} not found.", r));
			}
			if (gameObject != null)
			{
				gameObjects.Add(gameObject);
			}
		}
	}

	public static void StringToMonoBehaviourList<T>(List<string> rep, ref List<T> behaviours) where T : MonoBehaviour
	{
		behaviours = new List<T>();
		foreach (var r in rep)
		{
			var gameObject = MetaRepository.GoDict.SafeGetByKey(r);
			if (gameObject != null)
			{
				// A name that matches an object without a T component is logged and skipped, and
				// no zone lookup is tried for it.
				var behaviour = gameObject.GetComponent<T>();
				if (behaviour == null)
				{
					Debug.LogError(string.Format("Object {0} has no matching behaviour.", r));
				}
				if (behaviour != null)
				{
					behaviours.Add(behaviour);
				}
				continue;
			}

			// A name that matches no game object is looked up as a zone, so one list can hold both
			// object behaviours and zones.
			var zone = ZoneManager.Instance.GetByName<T>(r);
			if (zone != null)
			{
				behaviours.Add(zone);
				continue;
			}

			if (gameObject == null)
			{
				Debug.LogError(string.Format("Object of name {0} not found.", r));
			}
		}
	}
}
