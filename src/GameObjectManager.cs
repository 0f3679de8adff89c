/*
 * Keeps one container GameObject per object type, parented under this manager, so spawned objects
 * can be grouped by type. Containers are created lazily, keyed by the type's name. When the
 * clear-world signal fires, this object's children are cleared through
 * ExtGameObject.ClearChildren, and any container that was destroyed is rebuilt on the next
 * request.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UniRx;
using UnityEngine;
using Zenject;
using UnityEngine.Serialization;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single)]
public class GameObjectManager : MonoBehaviour
{
	[Inject]
	private ObjectTypeRepo objectTypeRepo;

	[Inject]
	private DiContainer diContainer;

	[Inject]
	private Signal.ClearWorldRequest clearWorld;

	private Dictionary<string, GameObject> typeList = new Dictionary<string, GameObject>();

	void Start()
	{
		clearWorld.AsObservable.Subscribe(_ => { ExtGameObject.ClearChildren(this.gameObject); }).AddTo(this);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public GameObject GetParentFor(GameObject gameObject) => GetParentFor(gameObject.GetObjectType());

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public GameObject GetParentFor(string type) => GetParentFor(objectTypeRepo.Get(type));

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public GameObject GetParentFor(ObjectType type)
	{
		// A destroyed Unity object compares equal to null, so a cached container that was removed
		// is replaced rather than returned. Two types with the same name share one container.
		if (!typeList.ContainsKey(type.name) || typeList[type.name] == null)
		{
			var typeListObject = new GameObject();
			if (this.gameObject != null)
			{
				ExtGameObject.SetParent(typeListObject, this.gameObject);
			}

			typeListObject.name = type.name;
			typeList.AddReplace(type.name, typeListObject);
		}

		return typeList[type.name];
	}
}
