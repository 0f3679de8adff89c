/*
 * Saves every tagged object whose type is marked serializable, plus each tool that has an owner,
 * as SerializableWorldObject entries, and recreates them in two passes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[System.Serializable]
public class SerializedGameObjects
{

	public List<SerializableWorldObject> objects;

	[Inject] TagRepo tagRepo;
	[Inject] ReactiveCollection<ToolCC> tools;
	[Inject] DiContainer diContainer;

	public SerializedGameObjects Serialize()
	{
		this.Inject();

		var objs = tagRepo.AllObjects.Where(go => go != null && go.Meta().type.baseInfo.Serializable).Select(SerializableWorldObject.FromWorld);
		var tls = tools.Where(t => t.owner != null).Select(t => SerializableWorldObject.FromWorld(t.gameObject));
		// Null entries from FromWorld are removed.
		objects = objs.Concat(tls).NotNull().ToList();
		return this;
	}

	public IEnumerator Deserialize()
	{

		// Every object is created under its saved name before any components or mining content are
		// restored, so later steps can find the other objects.
		foreach (var o in objects)
		{
			diContainer.Inject(o);
			o.DeserializeBase();
		}
		foreach (var o in objects)
		{
			o.DeserializeComponents();
		}
		DelayedDeserializationBehaviour.Execute();
		yield return null;
	}
}
