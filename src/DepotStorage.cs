/*
 * Records the tiles a depot object covers when it is constructed, and answers queries over them.
 * It can list the tiles that can take one more item of a given type, and every item lying on those
 * tiles. The tile list is not refreshed afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DepotStorage {
    public List<Tile> allTiles;

    [Zenject.Inject]
    public DepotStorage(Component depot, TileManager tileManager) {
        allTiles = tileManager.GetCoveredTiles(depot.gameObject).ToList();
    }

    public IEnumerable<Tile> AvailableTiles(ObjectType type) {
        return allTiles.Where(t => t.CanTakeOneMoreOf(type));
    }

    public IEnumerable<GameObject> StoredItems() {
        return allTiles.SelectMany(t => t.itemsOnTile);
    }
}
