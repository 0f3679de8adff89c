/*
 * Builds the tasks an actor runs when it has nothing else to do. Each method returns a pooled Task
 * holding a single action, or null when its case does not apply. Wander tries its cases in a fixed
 * priority and keeps the first non-null result. All tasks come from taskPool, and their actions
 * come from wanderPool or idlePool.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

using Actions;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public partial class BehavioursIdle
{
	[Inject] private TileManager tileManager;
	[Inject] private DiContainer diContainer;
	[Inject] private ReactiveCollection<ActorCC> actors;
	[Inject] private ReactiveCollection<ClaimCC> claimControllers;
	[Inject] private ReactiveCollection<RecruitingCC> recruitingFlags;
	[Inject] private Wander.Pool wanderPool;
	[Inject] private Idle.Pool idlePool;
	[Inject] private Task.Pool taskPool;

	public Task Idle(ActorCC actor)
	{
		return taskPool.Spawn().Init(new AbstractAction[1] { idlePool.Spawn() });
	}

	public Task Wander(ActorCC actor)
	{
		// The null-coalescing chain sets the priority. For example, an actor that a recruiting
		// flag accepts goes to that flag even if it is outside its home. WanderRandomly can also
		// return null, so Wander itself may return null.
		return WanderToRecruitingFlag(actor) ?? WanderBackHome(actor) ?? WanderLeaveOccupiedTerritory(actor) ?? WanderToHerd(actor) ?? WanderRandomly(actor);
	}

	private Task WanderBackHome(ActorCC actor)
	{
		Tile tile = tileManager.Get(actor);
		// This applies only to actors whose faction has a home and who stand on a tile they cannot
		// access. A random claim of the same faction, with an active colour, becomes the target.
		if (actor.faction.hasHome() && !actor.CanAccess(tile))
		{
			ClaimCC claim = claimControllers.NotNull().Where((ClaimCC cc) => cc.Meta().faction == actor.faction && actor.colorRestriction.ColorIsActive(cc.color)).RandomOrDefault();
			if (claim != null)
			{
				Vector3 colonyCenter = tileManager.Get(claim.gameObject);
				return taskPool.Spawn().Init(new AbstractAction[1] { wanderPool.Spawn().Init(colonyCenter) });
			}
		}
		return null;
	}

	private Task WanderLeaveOccupiedTerritory(ActorCC actor)
	{
		Tile tile = tileManager.Get(actor);
		// Actors without a home who stand on a tile owned by any faction look for a nearby
		// walkable tile that no faction owns.
		if (!actor.faction.hasHome() && tile.faction != null)
		{
			Tile tile2 = tileManager.RandomTileAroundWhere(actor.gameObject, (Tile tl) => tl.faction == null && Tile.IsWalkable(tl), 10, 100);
			if (tile2 != null)
			{
				return taskPool.Spawn().Init(new AbstractAction[1] { wanderPool.Spawn().Init(tile2) });
			}
		}
		return null;
	}

	private Task WanderToRecruitingFlag(ActorCC actor)
	{
		// Flags are tried in collection order. The first flag that has a navmesh tile around it
		// wins, and a flag with no such tile is skipped.
		foreach (RecruitingCC flag in from f in recruitingFlags
			where f.ValidActorsToRecruit.Contains(actor)
			select f)
		{
			if (flag == null || flag.gameObject == null)
			{
				continue;
			}
			Tile tile = tileManager.RandomTileAroundWhere(flag.gameObject, Tile.IsOnNavMesh, 5, 100);
			if (tile == null)
			{
				continue;
			}
			return taskPool.Spawn().Init(new AbstractAction[1] { wanderPool.Spawn().Init(tile) });
		}
		return null;
	}

	/// <summary>
	/// Animals stay near their herd: with the chance their type gives, they wander to a tile
	/// around another living actor of the same type.
	/// </summary>
	private Task WanderToHerd(ActorCC actor)
	{
		// Random.value lies between 0 and 1. With a HerdingBehavior of 0.3, the actor herds only
		// when the roll is below 0.3, which is about 30% of calls. Non-animals always return null
		// here.
		if (!actor.type.Animal || Random.value >= actor.type.HerdingBehavior)
		{
			return null;
		}
		// The mate is a random living actor of the same type, other than the actor itself. If
		// there is none, Wander falls through to WanderRandomly.
		ActorCC mate = actors.NotNull().Where(ActorCC.Alive).Where(a => a != actor && a.type == actor.type).RandomOrDefault();
		if (mate == null)
		{
			return null;
		}
		Tile tile = tileManager.RandomTileAroundWhere(mate.gameObject, Tile.IsOnNavMesh, 3, 100);
		if (tile != null)
		{
			return taskPool.Spawn().Init(new AbstractAction[1] { wanderPool.Spawn().Init(tile) });
		}
		return null;
	}

	private Task WanderRandomly(ActorCC actor)
	{
		Tile tile = tileManager.RandomTileAroundWhere(actor.gameObject, Tile.IsOnNavMesh, 5, 100);
		if (tile != null)
		{
			return taskPool.Spawn().Init(new AbstractAction[1] { wanderPool.Spawn().Init(tile) });
		}
		return null;
	}
}
