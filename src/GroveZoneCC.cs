/*
 * A farm zone that needs no tilling and registers in its own grove list rather than the farm list.
 * It plants only on tiles whose x and y are both even, so tile (4,6) gets a plant but (3,6) is
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class GroveZoneCC : FarmZoneCC
{
    [Inject]
    UniRx.ReactiveCollection<GroveZoneCC> groveZones;
    
    public override void Register()
    {
        groveZones.Add(this);
    }

    public override void Unregister()
    {
        groveZones.Remove(this);
    }

    public override bool NeedsTilling()
    {
        return false;
    }

    public override bool TileValid(Tile t)
    {
        return base.TileValid(t) && t.type.Fertile;
    }

    public override bool PlantOnTile(Tile t)
    {
        return ((t.x % 2) == 0) && (t.y % 2 == 0);
    }
}
