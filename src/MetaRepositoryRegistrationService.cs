/*
 * Keeps two shared MetaRepository tables in step: Register adds a pooled meta record keyed by the
 * game object and a name-to-object entry, and UnRegister returns the record to the pool and
 * removes both entries. Duplicates are logged and left unchanged, so each registered object needs
 * a unique name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single)]
public class MetaRepositoryRegistrationService {
	[Inject]
	DiContainer diContainer;
	[Inject]
	MetaInfo.Pool pool;

	public void Register(GameObject go, ObjectType type, Faction faction) {
		if (!MetaRepository.Dict.ContainsKey(go)) {
			// When no faction is given, the type's base faction is used.
			MetaRepository.Dict.Add(go, pool.Spawn().Init(go.name, type, faction ?? type.baseInfo.Faction));
		} else {
			Debug.LogError(string.Format("!Dict.ContainsKey({0})", go.name));
		}
		if (!MetaRepository.GoDict.ContainsKey(go.name)) {
			MetaRepository.GoDict.Add(go.name, go);
		} else {
			Debug.LogError(string.Format("GoDict.ContainsKey({0})", go.name));
		}
	}

	public void UnRegister(GameObject go) {
		if (MetaRepository.Dict.ContainsKey(go)) {
			// The record is read and despawned before its key is removed, while it can still be
			// found.
			pool.Despawn(MetaRepository.Dict[go]);
			MetaRepository.Dict.Remove(go);
		}
		if (MetaRepository.GoDict.ContainsKey(go.name)) {
			MetaRepository.GoDict.Remove(go.name);
		}
	}

	internal void AssertEmpty() {
		// Logs one error for each name left registered.
		foreach (var go in MetaRepository.GoDict.Keys) {
			Debug.LogError($"MetaRepository not empty: {go}");
		}
	}
}
