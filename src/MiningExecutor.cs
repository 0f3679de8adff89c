/*
 * Removes one unit of an object's mineable content per call, spawns it as a new object and returns
 * a transport task for it. Mine picks the unit through MineOneUnit and destroys the source once
 * its content runs out. The spawned item goes to a stockpile tile if one is given, otherwise to
 * the actor. Objects without metadata yield null, and so does empty content, which also triggers
 * cleanup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

[Bind(Bind.From.New, Bind.As.Single)]
public class MiningExecutor
{
    [Inject] private ObjectFactory objectFactory;
    [Inject] private ObjectDestroyer objectDestroyer;
    [Inject] private TransportJobFactory transportJobFactory;
    [Inject] private TileManager tileManager;
    [Inject] private ObjectTypeRepo objectTypeRepo;
    [Inject] private UnlockChecker unlockChecker;

    [Inject] private Signal.ParticleEvent particleEvent;

    public Actions.Task Mine(GameObject gameObject, ActorCC actor = null, Tile stockpiletile = null, Tile droptile = null)
    {
        if (gameObject == null) return null;
        if (gameObject.Meta() == null) return null;

        var mcontent = gameObject.AccessMineableContent();
        if (mcontent.Count() > 0)
        {
            var o = MineOneUnit(gameObject, actor, mcontent, droptile);
            // The content is read again after the unit is removed, so the call that takes the last
            // unit also cleans up the source.
            mcontent = gameObject.AccessMineableContent();
            if (mcontent != null && mcontent.Count == 0)
            {
                CleanUp(gameObject);
            }

            if (o != null)
            {
                // A stockpile tile takes precedence over the actor. With neither, the item stays
                // on its drop tile and null is returned.
                if (stockpiletile != null)
                {
                    return transportJobFactory.Create(stockpiletile, o);
                }
                else if (actor != null)
                {
                    return transportJobFactory.Create(actor.gameObject, o);
                }
            }
        }
        else
        {
            CleanUp(gameObject);
        }

        return null;
    }

    private void CleanUp(GameObject gameObject)
    {
        // Objects on the same tile whose type is marked AttachToSoil are destroyed before the
        // mined object itself.
        var stuffOnTile = tileManager.Get(gameObject, 0, 0)?.stuffOnTile.Where(s => s.Meta() != null && s.GetObjectType().mineableInfo?.AttachToSoil == true).ToList();
        if (stuffOnTile != null)
        {
            foreach (var s in stuffOnTile)
            {
                objectDestroyer.Destroy(s);
            }
        }
        objectDestroyer.Destroy(gameObject);
    }

    private GameObject MineOneUnit(GameObject gameObject, ActorCC actor, List<string> typesLeft, Tile dropontile)
    {
        //find a tile in range
        if (dropontile == null)
        {
            // Searches within 20 for a free tile, falling back to the object's own tile.
            dropontile = tileManager.NearestTileWhere(gameObject, Tile.Free, 20) ?? tileManager.Get(gameObject, 0, 0);
        }

        // The chosen name then has one occurrence removed from typesLeft, so duplicate names are
        // mined one at a time.
        var typename = typesLeft.Shuffle().Pop();
        typesLeft.Remove(typename);

        var type = objectTypeRepo.Get(typename);

        var o = objectFactory.Create(type, dropontile);
        unlockChecker.RegisterType(type, o);
        // With an actor, the new item is picked up at once.
        actor?.GetComponent<CarryCC>().Pickup(o);
        particleEvent.Fire("MineParticleSystem", gameObject);
        return o;
    }
}
