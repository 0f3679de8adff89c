/*
 * Base class for map generators. Subclasses supply a terrain name for each integer cell. Shared
 * helpers bound-check points against the injected map size and round vector coordinates before the
 * terrain lookup. Initialize and GenerateObjects do nothing unless a subclass overrides them.
 */
using System.Collections;
using UnityEngine;
using Zenject;

// Usage: Take terrain and spawntype and output GameObject/entity
public abstract class AbstractMapGenerator : MonoBehaviour
{
	[Inject]
	private MapSizeInfo mapSize;

	public abstract string GetTerrainType(int x, int y);

	public bool PointValid(Vector2 v) => PointValid(v.x, v.y);

	public bool PointValid(float x, float y) => x >= 0 && y >= 0 && x < mapSize && y < mapSize;

	public string GetTerrainType(Vector2 v) => GetTerrainType(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));

	public virtual void Initialize(int seed)
	{
	}

	public virtual IEnumerator GenerateObjects()
	{
		yield break;
	}
}
