/*
 * Picks one of four model variants for a directional piece, based on whether the tiles directly
 * ahead of and behind it along its facing hold another member of the subclass's collection. Only
 * var is set; rot and height keep their defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;

public abstract class TwoWayLookProcessor<T> where T : Component
{
	[Inject]
	protected TileManager tileManager;
	
	public abstract IEnumerable<T> GetCollection();

	protected TwoWayLookProcessor(){}

	private bool IsTileOccupied(Component source, int dx, int dy)
	{
		return GetComponentAt(source, dx, dy) != null;
	}

	private Component GetComponentAt(Component source, int dx, int dy)
	{
		return GetCollection().FirstOrDefault(r => tileManager.Get(r, 0, 0) == tileManager.Get(source, dx, dy));
	}

	public Look GetLook(Component source)
	{
		// The facing is rounded to a grid step: a piece turned 90 degrees has forward (1,0,0), so
		// it checks dx 1 and dx -1.
		Vector3 dir = source.transform.rotation * Vector3.forward;

		bool forward = IsTileOccupied(source, Mathf.RoundToInt(dir.x), Mathf.RoundToInt(dir.z));
		bool backward = IsTileOccupied(source, Mathf.RoundToInt(-dir.x), Mathf.RoundToInt(-dir.z));

		int var = 0;

		// Variant 0 means neither side is filled, 1 only behind, 2 only ahead, and 3 both.
		if (!forward && !backward)
		{
			var = 0;
		}
		else if (!forward && backward)
		{
			var = 1;
		}
		else if (forward && !backward)
		{
			var = 2;
		}
		else if (forward && backward)
		{
			var = 3;
		}
		else
		{
			// weird configurations
			Debug.LogWarning("Invalid belt setup");
			Debug.Log("up = " + forward);
			Debug.Log("down = " + backward);
		}

		return new Look {var = var};
	}

	/// <summary>
	/// Same shape as the four-way Look; here rot and height stay 0.
	/// </summary>
	public struct Look
	{
		public int var;
		public int rot;
		public float height;
	}
}
