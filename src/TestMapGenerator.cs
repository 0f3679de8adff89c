/*
 * Fixed generator that reports grass floor for every cell and spawns nothing.
 */
using UnityEngine;
using Zenject;

public class TestMapGenerator : AbstractMapGenerator
{
	public override string GetTerrainType(int x, int y)
	{
		return "Floor_Grass";
	}
}
