/*
 * Sorts the hoppers registered with one depot storage into entry and exit lists and removes the
 * tile under each registered hopper from that storage's tile list.
 */
using System;
using System.Collections.Generic;
using Zenject;

public class DepotHopperCollection
{
    [Inject]
    TileManager tileManager;

	DepotStorage storage;
	public List<EntryHopperCC> EntryHoppers = new List<EntryHopperCC>();
	public List<ExitHopperCC> ExitHoppers = new List<ExitHopperCC>();

	public DepotHopperCollection(DepotStorage _storage)
	{
		storage = _storage;
	}

	public void RegisterHopper(AbstractHopper hopper)
	{
		if (hopper is EntryHopperCC)
		{
			EntryHoppers.Add((EntryHopperCC)hopper);
		}
		else if (hopper is ExitHopperCC)
		{
			ExitHoppers.Add((ExitHopperCC)hopper);
		}
		else
		{
			// Any other hopper type throws here, before the tile removal, so the storage is left
			// as it was.
			throw new ArgumentException(string.Format("Illegal type: {0}", hopper.GetType()));
		}

		storage.allTiles.Remove(tileManager.Get(hopper, 0, 0));
	}
}
