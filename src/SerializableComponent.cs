/*
 * Holds one saved component as a type name plus its JSON fields, and restores it onto a game
 * object.
 */
using System;
using UnityEngine;
using Zenject;

[Serializable]
public class SerializableComponent
{
	public string type;
	public string data;
	[Inject] DiContainer diContainer;


	internal void Deserialize(GameObject go)
	{
		var tp = Type.GetType(type);
		if (tp == null)
		{
			Debug.LogError(string.Format("Type with name {0} not found.", type));
		}
		// Reuses a component of that type already on the object, or else creates one through the
		// container; the JSON then overwrites its fields.
		var component = (MetaWorldObjectController)(go.GetComponent(tp) ?? diContainer.InstantiateComponent(tp, go));
		JsonUtility.FromJsonOverwrite(data, component);
	}
}
