/*
 * Builds pooled tasks that go to a tile, stopping within 0.125, then drop an item there. The actor
 * overload picks the nearest free, solid, unreserved tile, passing 30 as the limit, and returns
 * null when none is found.
 */
using Zenject;
using Actions;
using UnityEngine;

[Bind]
public class TransportJobFactory
{
	[Inject] private TileManager tileManager;
	[Inject] private DiContainer diContainer;
	[Inject] private Task.Pool taskPool;

	public Task Create(Tile stockpilespot, GameObject item)
	{
		return taskPool.Spawn().Init
		(
			diContainer.Instantiate<Goto>().Init(stockpilespot, _targetdist: 0.125f),
			diContainer.Instantiate<Drop>().Init(stockpilespot, item)
		);
	}

	public Task Create(GameObject actor, GameObject item)
	{
		var spot = tileManager.NearestFreeSolidUnreservedTile(actor, 30);
		if (spot != null)
			return Create(spot, item);
		return null;
	}
}
