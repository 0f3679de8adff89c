/*
 * Holds the generated islands, the map size and seed, and the tutorial island, and answers
 * distance and visibility queries over them. Visible reads the injected global player position, so
 * that position must be set before it is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using Zenject;

public class WorldMap
{
    public int size;

	/// <summary>
	/// The seed for the map's randomness.
	/// </summary>
    public int seed;

    public List<Island> islands = new List<Island>();

    public Island tutorialIsland;

	[Inject] private GlobalInfo globalInfo;

    public IEnumerable<Island> NearestIslands(Island a)
    {
        // Leaves out a itself and sorts the rest by squared distance, closest first, so callers
        // can take a prefix such as Take(2) to get the nearest neighbours.
        return this.islands.Where(i => i != a).OrderBy(i => (a.position - i.position).sqrMagnitude);
    }

    public Island NearestIsland(Vector2 x)
    {
        return this.islands.OrderBy(i => (x - i.position).sqrMagnitude).First();
    }

    public bool Visible(Island i)
    {
        return i.visited || i == globalInfo.playerPosition || globalInfo.playerPosition.linkedIslands.Contains(i);
    }
}
