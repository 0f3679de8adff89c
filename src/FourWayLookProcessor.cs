/*
 * Picks a model variant, a Y rotation and a height for a tile-based piece from which of its four
 * neighbouring tiles hold another member of the subclass's collection. Neighbours are matched by
 * comparing tiles through TileManager. The height is the mean of the neighbours' heights from
 * ObjectPositionManager, or 0 with no neighbours. Variant 0 means no neighbours, 1 one neighbour,
 * 2 an opposite pair, 3 an adjacent pair, 4 three neighbours and 5 all four. The rotation says
 * which side the pattern faces.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;

public abstract class FourWayLookProcessor<T> where T : Component
{
	[Inject]
	protected TileManager tileManager;
	[Inject]
	private ObjectPositionManager positionManager;

	public abstract IEnumerable<T> GetCollection();

	protected FourWayLookProcessor(){}

	private bool IsTileOccupied(Component source, int dx, int dy)
	{
		return GetComponentAt(source, dx, dy) != null;
	}

	private Component GetComponentAt(Component source, int dx, int dy)
	{
		// Each call scans the whole collection, comparing each member's own tile with the tile
		// offset by (dx,dy) from source, and returns the first match.
		return GetCollection().FirstOrDefault(r => tileManager.Get(r, 0, 0) == tileManager.Get(source, dx, dy));
	}

	public Look GetLook(Component source)
	{
		bool left = IsTileOccupied(source, -1,0);
		bool right = IsTileOccupied(source, 1, 0);
		bool up = IsTileOccupied(source, 0, 1);
		bool down = IsTileOccupied(source, 0, -1);

		int var = 0;
		int rot = 0;
		float height = 0;

		float neighbourCount = 0;
		float accumulatedHeight = 0;

		// Each neighbour is looked up several times here, and every lookup is a full scan of the
		// collection.
		if (GetComponentAt(source, -1, 0) != null)
		{
			neighbourCount++;
			accumulatedHeight += positionManager.GetHeightForObject(tileManager.Get(GetComponentAt(source, -1, 0).gameObject), GetComponentAt(source, -1, 0).gameObject);
		}
		if (GetComponentAt(source, 1, 0) != null)
		{
			neighbourCount++;
			accumulatedHeight += positionManager.GetHeightForObject(tileManager.Get(GetComponentAt(source, 1, 0).gameObject), GetComponentAt(source, 1, 0).gameObject);
		}
		if (GetComponentAt(source, 0, -1) != null)
		{
			neighbourCount++;
			accumulatedHeight += positionManager.GetHeightForObject(tileManager.Get(GetComponentAt(source, 0, -1).gameObject), GetComponentAt(source, 0, -1).gameObject);
		}
		if (GetComponentAt(source, 0, 1) != null)
		{
			neighbourCount++;
			accumulatedHeight += positionManager.GetHeightForObject(tileManager.Get(GetComponentAt(source, 0, 1).gameObject), GetComponentAt(source, 0, 1).gameObject);
		}
		if (neighbourCount > 0)
		{
			// For example, two neighbours at heights 1 and 2 give 1.5.
			height = accumulatedHeight / neighbourCount;
		}

		// The branches below cover the sixteen left/right/up/down combinations one by one.
		if (!left && !right && !up && !down)
		{
			var = 0;
		}
		else if (!left && !right && up && !down)
		{
			var = 1;
			rot = 0;
		}
		else if (!left && !right && !up && down)
		{
			var = 1;
			rot = 180;
		}
		else if (!left && right && !up && !down)
		{
			var = 1;
			rot = 90;
		}
		else if (left && !right && !up && !down)
		{
			var = 1;
			rot = 270;
		}
		else if (!left && !right && up && down)
		{
			// Opposite pairs share variant 2: up and down use rotation 0, left and right use -90.
			var = 2;
			rot = 0;
		}
		else if (left && right && !up && !down)
		{
			var = 2;
			rot = -90;
		}
		else if (left && !right && up && !down)
		{
			// Adjacent pairs use variant 3, and the rotation is picked by which corner is filled.
			var = 3;
			rot = 180;
		}
		else if (!left && right && up && !down)
		{
			var = 3;
			rot = 270;
		}
		else if (!left && right && !up && down)
		{
			var = 3;
			rot = 0;
		}
		else if (left && !right && !up && down)
		{
			var = 3;
			rot = 90;
		}
		else if (!left && right && up && down)
		{
			// For three neighbours, the rotation is set by which side is empty.
			var = 4;
			rot = 0;
		}
		else if (left && right && !up && down)
		{
			var = 4;
			rot = 90;
		}
		else if (left && !right && up && down)
		{
			var = 4;
			rot = 180;
		}
		else if (left && right && up && !down)
		{
			var = 4;
			rot = 270;
		}
		else if (left && right && up && down)
		{
			var = 5;
		}
		else
		{
			// weird configurations
			Debug.LogWarning("Invalid road setup");
			Debug.Log("left = " + left);
			Debug.Log("right = " + right);
			Debug.Log("up = " + up);
			Debug.Log("down = " + down);
		}

		return new Look { var = var, rot = rot, height = height };
	}

	/// <summary>
	/// var selects the variant, rot is degrees about Y, and height is the averaged neighbour
	/// height.
	/// </summary>
	public struct Look
	{
		public int var;
		public int rot;
		public float height;
	}
}
