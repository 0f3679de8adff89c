/*
 * Scatters spawn points over a size×size area using best-candidate sampling in chunks of up to 128
 * cells. Each point is chosen from a few random tries to sit far from the points already in its
 * chunk. The result can be drawn as a yellow-pixel gizmo texture.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Zenject;

[ExecuteInEditMode]
public class SpawnPointGenerator : MonoBehaviour
{
	public bool drawgizmo;
	private Texture2D texture;
	private bool requiresupdate;
	private List<Vector2> spawnpoints;

	public int size = 128;

	public int ntry = 3;

	public float frequency = 0.01f;

	public float smallspawnbound = 0.33f;
	public float largespawnbound = 0.66f;

	/// <summary>
	/// For size 300, chunkres is 128 and parts is 3, so there are nine chunks, each a third of the
	/// map wide. Each chunk gets frequency×128² points; at 0.01 that is 164.
	/// </summary>
	public List<Vector2> GetSpawns()
	{
		spawnpoints = new List<Vector2>();
		var chunkres = Mathf.Min(size, 128);
		var parts = Mathf.CeilToInt((float) size / chunkres);
		var partsdiv = 1.0f / parts;

		for (int py = 0; py < parts; py++)
		{
			for (int px = 0; px < parts; px++)
			{
				var chunkpoints = new List<Vector2>();
				for (int i = 0; i < frequency * chunkres * chunkres; i++)
				{
					Vector2? bestv = null;
					var v = new Vector2();
					var bestscore = 0.0f;
					for (int t = 0; t < ntry; t++)
					{
						// Among ntry random candidates in this chunk, the one whose nearest
						// existing point is farthest wins. A null bestv makes sure the first
						// candidate is always kept.
						v.Set(partsdiv * (px + Random.value) * size, partsdiv * (py + Random.value) * size);
						var s = getScore(v, bestscore, chunkpoints);
						if (bestv == null || s > bestscore)
						{
							bestscore = s;
							bestv = v;
						}
					}

					chunkpoints.Add(bestv.Value);
				}

				spawnpoints.AddRange(chunkpoints);
			}
		}

		requiresupdate = true;
		return spawnpoints;
	}

	/// <summary>
	/// Spacing is measured only against points in the same chunk, so points on either side of a
	/// chunk border can sit close together.
	/// </summary>
	private float getScore(Vector2 v, float bestscore, List<Vector2> points) =>
		points.Select(b => (v - b).sqrMagnitude).SmallestOrDefault();

	public void UpdateTexture()
	{
		if (spawnpoints == null) GetSpawns();

		texture = new Texture2D(size, size, TextureFormat.ARGB32, false);
		foreach (var v in spawnpoints)
		{
			texture.SetPixel(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Color.yellow);
		}

		texture.Apply();
		requiresupdate = false;
	}

	private void OnDrawGizmos()
	{
		if (drawgizmo)
		{
			if (texture == null || requiresupdate) UpdateTexture();
			Gizmos.DrawGUITexture(new Rect(0, 0, 50, 50), texture);
		}
	}
}
