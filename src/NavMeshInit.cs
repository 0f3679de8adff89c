/*
 * Sizes and centres the local navmesh builder on the square map once, on injection, and rebuilds
 * the navmesh in response to invalidation signals, at most once per second.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;

[Bind(Bind.From.New, Bind.As.Single, false, null, null, 9)]
public class NavMeshPlacer {
	[Inject]
	void Start(LocalNavMeshBuilder navMeshBuilder, MapSizeInfo mapSize) {
		// With a map size of 128, the volume is centred at (64, -0.15, 64) and spans 128 by 0.4 by
		// 128.
		navMeshBuilder.transform.position = new Vector3((int)mapSize / 2, -0.15f, (int)mapSize / 2);
		navMeshBuilder.m_Size = new Vector3((int)mapSize, 0.4f, (int)mapSize);
		navMeshBuilder.Init();
	}
}

[Bind(Bind.From.New, Bind.As.Single, false, null, null, 9)]
public class NavMeshUpdateTrigger {
	[Inject]
	void Init(Signal.InvalidateNavmesh signal, LocalNavMeshBuilder navMeshBuilder) {
		// Sample passes on only the latest signal in each second, so a burst of invalidations
		// leads to one rebuild.
		signal.AsObservable.Sample(TimeSpan.FromSeconds(1)).SubscribeVoid(navMeshBuilder.UpdateNavMesh);
	}
}
