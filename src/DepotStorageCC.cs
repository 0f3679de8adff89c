/*
 * Depot storage building that uses a crane to move items between its registered hoppers and its
 * storage tiles, and acts as a source in the logistics system. It offers all items on its tiles,
 * wants nothing, and gives the first fully empty tile as space for deliveries. When it is idle,
 * entry work is chosen before exit work.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;
using Depot;
using Zenject;

[Serializable]
public class DepotStorageCC : PickerCC<DepotInfo>, ISerializationCallbackReceiver, ILogisticsClient, IArrowCreator
{
    readonly List<ILogisticsClient> outputLogisticsClients = new List<ILogisticsClient>();

    public Tile AvailableTileForLogisticsSystem()
    {
        // A tile counts as free only when it holds no items and no other stuff; the result is null
        // when every tile is in use.
        return this.storage.allTiles.FirstOrDefault(t => t.itemsOnTile.Count() == 0 && t.stuffOnTile.Count() == 0);
    }

    public IEnumerable<ILogisticsClient> GetLogisticsTargets()
    {
        return this.outputLogisticsClients;
    }

    /// <summary>
    /// Draws a link arrow to each output client, as ZeppelinStationCC does for its targets.
    /// </summary>
    public void OnCreateArrows(ArrowManager am)
    {
        foreach (MonoBehaviour target in this.outputLogisticsClients.OfType<MonoBehaviour>().NotNull())
        {
            Vector3 end = target is ZoneCC zone ? zone.GetCenter(false) : target.transform.position + Vector3.up * 0.5f;
            am.CreateArrow(gameObject.transform, transform.position + Vector3.up * 0.5f, end, am.cLogisticsConnection);
        }
    }

    public IEnumerable<GameObject> ProvidedItems()
    {
        return this.storage.allTiles.SelectMany(t => t.itemsOnTile);
    }

    public bool WantsToHave(GameObject go)
    {
        return false;
    }

    public bool WantsToHaveAnything()
    {
        return false;
    }

    protected override AbstractCraneJob CreateJob()
    {
        return GenerateEntryJob() ?? GenerateExitJob();
    }
}
