/*
 * Places enemy objects named in a recipe string at map positions far from the player's claims,
 * then sends each spawned actor toward a player claim. Candidate positions are drawn at random and
 * filtered by the map spawner's validity check. The first ten valid ones are ranked by their
 * distance to the nearest player claim. Each spawned ActorCC is activated and given a pooled Task
 * wrapping a pooled Goto to a random player claim's tile.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Actions;
using UniRx;
using Zenject;
using Object = UnityEngine.Object;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class EnemySpawner
{
    [Inject] private readonly MapSizeInfo mapSize;
    [Inject] private readonly ObjectFactory objectFactory;
    [Inject] private readonly MapSpawner mapSpawner;
    [Inject] private readonly ObjectTypeRepo objectTypeRepo;
    [Inject] private readonly TileManager tileManager;
    [Inject] private readonly DiContainer diContainer;
    [Inject] private readonly ReactiveCollection<ClaimCC> claimControllers;
    [Inject] private readonly Task.Pool taskPool;
    [Inject] private readonly Goto.Pool gotoPool;

    /// <summary>
    /// Both coordinates are uniform in 0..mapSize.
    /// </summary>
    private Vector2 RandomPosition() { return new Vector2(mapSize * Random.value, mapSize * Random.value); }

    /// <summary>
    /// This generator never ends; callers must bound it, as BestPosition does with Take.
    /// </summary>
    private IEnumerable<Vector2> RandomPositions()
    {
        while (true) yield return RandomPosition();
    }

    private bool ValidPosition(Vector2 v)
    {
        // Positions are rounded to tile coordinates and checked with a footprint of 1.
        return mapSpawner.isPositionValid(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), 1, mapSpawner.GetNullType());
    }

    private float Score(Vector2 v)
    {
        // The value is negated so that an ascending OrderBy ranks first the candidate whose
        // nearest player claim is farthest. At least one player-faction claim must exist, because
        // Min of an empty sequence throws.
        return -(from cc in claimControllers where cc.faction == Faction.Player select ExtGameObject.Dist2(cc.gameObject, v)).Min();
    }

    // returns an approximation to the ideal position within 10 tries
    private Vector2 BestPosition(int iterations = 10)
    {
        // Ten valid positions are sampled and scored, and the best is taken. FirstOrDefault would
        // only give (0,0) on an empty sequence.
        return (from v in RandomPositions()
                where ValidPosition(v)
                select v).Take(iterations).OrderBy(Score)
            .FirstOrDefault(); // technically not the ideal position but a fairly good one
    }

    public void SpawnAtRandomPositions(string ToSpawn)
    {
        foreach (var objecttype in from objectstring in ToSpawn.ParseRecipieString() select objectTypeRepo.Get(objectstring))
        {
            var p = BestPosition();
            Debug.Log("p = " + p);
            var go = objectFactory.Create(objecttype, p.x, p.y);
            var ac = go.GetComponent<ActorCC>();
            if (ac != null)
            {
                ac.Activate();
                // A random player claim is picked as the destination for each actor.
                var target = claimControllers.Where(cc => cc.faction == Faction.Player).RandomOrDefault();
                Debug.Log("target = " + target);
                // The claim's tile is wrapped in a Goto, then in a Task, and queued on the actor.
                ac.workSystem.QueueTask(taskPool.Spawn().Init(gotoPool.Spawn().Init(tileManager.Get(target))));
            }
        }
    }

}
