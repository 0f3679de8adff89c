/*
 * Checks terrain connectivity on a 64×64 sample grid. A cell is walkable when its category is
 * above 0. A flood fill starts from a random walkable cell, and the check fails if any walkable
 * cell is left unreached.
 */
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single)]
public class TerrainChecker
{
	public bool CheckForNoUnreachables(PerlinNoiseGenerator terraingenerator)
	{
		var connected = new bool[64, 64];
		setStartPoint(connected, terraingenerator);
		// Repeats fill passes until one adds nothing. A single pass can spread several cells in
		// scan direction, so fewer passes than the path length may be needed.
		while (expandConnectedArea(connected, terraingenerator))
		{
		}

		for (var x = 0; x < 64; x++)
		{
			for (var y = 0; y < 64; y++)
			{
				if (walk(terraingenerator, x, y))
				{
					if (!connected[x, y])
					{
						return false;
					}
				}
			}
		}

		return true;
	}

	private void setStartPoint(bool[,] connected, PerlinNoiseGenerator terraingenerator)
	{
		int x, y;
		while (true)
		{
			x = Random.Range(0, 64);
			y = Random.Range(0, 64);
			if (walk(terraingenerator, x, y)) break;
		}

		connected[x, y] = true;
	}

	private bool walk(PerlinNoiseGenerator terraingenerator, int x, int y)
	{
		// Grid cells map to 0..1 noise coordinates in steps of 1/64.
		return terraingenerator.EvaluateCategory(x / 64f, y / 64f) > 0;
	}

	private bool expandConnectedArea(bool[,] connected, PerlinNoiseGenerator terraingen)
	{
		var progress = false;
		for (var x0 = 0; x0 < 64; x0++)
		{
			for (var y0 = 0; y0 < 64; y0++)
			{
				if (connected[x0, y0])
				{
					continue;
				}

				// A cell joins when an orthogonal neighbour is both connected and walkable.
				// Non-walkable cells can be marked this way, but they never pass the fill on.
				if (x0 > 0 && connected[x0 - 1, y0] && walk(terraingen, x0 - 1, y0))
				{
					connected[x0, y0] = true;
					progress = true;
				}

				if (x0 < 63 && connected[x0 + 1, y0] && walk(terraingen, x0 + 1, y0))
				{
					connected[x0, y0] = true;
					progress = true;
				}

				if (y0 > 0 && connected[x0, y0 - 1] && walk(terraingen, x0, y0 - 1))
				{
					connected[x0, y0] = true;
					progress = true;
				}

				if (y0 < 63 && connected[x0, y0 + 1] && walk(terraingen, x0, y0 + 1))
				{
					connected[x0, y0] = true;
					progress = true;
				}
			}
		}

		return progress;
	}
}
