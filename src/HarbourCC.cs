/*
 * Extends a depot with a harbour berth. The approach and docking points are offsets from the info,
 * rotated with the harbour. Tiles at positive local z form the depot's storage area, and tiles at
 * zero and negative z form the berth. The depot draws items from the berth, and ships wait until
 * the berth is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HarbourInfo : DepotInfo
{

    public Vector3 ApproachPoint;
    public Vector3 DockingPoint;

    public override Type InstantiationType {
        get { return typeof(HarbourCC); }
    }

}

public class HarbourCC : DepotStorageCC {

    public SupplyingShip currentShip;

    HarbourInfo hi => (HarbourInfo)type;

    internal Vector3 ApproachPoint() {
        return transform.position + transform.rotation * hi.ApproachPoint;
    }

    internal Vector3 DockingPoint() {
        return transform.position + transform.rotation * hi.DockingPoint;
    }

    public override void Start() {
        base.Start();
        storage.allTiles = GetCoveredTiles().ToList();
    }

    public IEnumerable<Tile> GetCoveredTiles(){
        // Covers local x from -2 to 2 and z from 1 to 2, which is 10 tiles.
        for (float x = -2; x <= 2; x++){
            for (float y = 1; y <= 2; y++){
                yield return tileManager.Get(transform.position + transform.rotation * new Vector3(x, 0, y));
            }
        }
    }

    public IEnumerable<Tile> GetShipTiles() {
        // Covers local x from -2 to 2 and z from -2 to 0, which is 15 tiles.
        for (float x = -2; x <= 2; x++) {
            for (float y = -2; y <= 0; y++) {
                yield return tileManager.Get(transform.position + transform.rotation * new Vector3(x, 0, y));
            }
        }
    }

    public bool ShipUnloaded() {
        return GetShipTiles().All(t => t.itemsOnTile.Count == 0);
    }
    protected override IEnumerable<GameObject> ItemsWaitingForEntry() {
        return GetShipTiles().SelectMany(h => h.itemsOnTile).AvailableElements();
    }
}
