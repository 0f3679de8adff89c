/*
 * Describes a logistics node: where it sends items, what it offers, what it accepts and where
 * items are dropped.
 */
using System.Collections.Generic;
using UnityEngine;

public interface ILogisticsClient
{
    IEnumerable<ILogisticsClient> GetLogisticsTargets();
    IEnumerable<GameObject> ProvidedItems();
    Tile AvailableTileForLogisticsSystem();
    bool WantsToHaveAnything();
    bool WantsToHave(GameObject go);
}
