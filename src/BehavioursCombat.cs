/*
 * Builds combat tasks for an actor from pooled actions. Each method returns a new Task, or null
 * when it does not apply: gathering armed actors around the rally flag, chasing and attacking the
 * nearest visible enemy, or following a random enemy of the actor's faction anywhere on the map.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System;
using System.Linq;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class BehavioursCombat
{
    [Inject]
    private DiContainer diContainer;

    [Inject]
    private RallySystem rallySystem;

    [Inject]
    private TileManager tileManager;

    [Inject]
    private Actions.Goto.Pool gotoPool;

    [Inject]
    private Actions.Attack.Pool attackPool;

    [Inject]
    private Actions.FollowGoto.Pool followPool;

    [Inject]
    private Actions.Task.Pool taskPool;

    public Actions.Task Rally(ActorCC actor)
    {
        if (rallySystem.rallyFlag != null && actor.workSystem.IsArmed)
        {
            // Only armed actors rally. The target is a random navmesh tile around the flag, and a
            // null result from the search means no task.
            var tile = tileManager.RandomTileAroundWhere(rallySystem.rallyFlag, Tile.IsOnNavMesh, 3, 100);
            if (tile != null)
            {
                return taskPool.Spawn().Init(
                    gotoPool.Spawn().Init(tile)
                    );
            }
        }
        return null;
    }

    /// <summary>
    /// Follows and attacks the nearest visible enemy; returns null when none is in sight.
    /// </summary>
    public Actions.Task Attack(ActorCC actor)
    {
        // Squared distance gives the same order as distance without a square root.
        var enemy = actor.VisibleEnemies().OrderBy(e => actor.Dist2(e)).FirstOrDefault();
        if (enemy != null)
        {
            return taskPool.Spawn().Init(
                followPool.Spawn().Init(enemy.gameObject),
                attackPool.Spawn().Init(enemy.GetComponent<HitpointCC>())
            );
        }
        return null;
    }

    public Actions.Task ApproachRandomEnemyOnMap(ActorCC actor)
    {
        // The enemies are copied into a list before one is picked at random. This task only
        // follows the enemy and never attacks.
        var any = actor.faction.EnemiesOfThisFaction().ToList().RandomOrDefault();
        if (any != null)
        {
            return taskPool.Spawn().Init(
                followPool.Spawn().Init(any.gameObject)
            );
        }
        return null;
    }
}
