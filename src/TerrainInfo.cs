/*
 * Serializable terrain settings; ScenarioCreator reads PositionInWorld as an x, y pair, and
 * MapModifierRepo sorts by Tier.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TerrainInfo : ComponentInfo {
    public string[] FloorByHeight;
    public int? Seed;
    public float SpawnDensity;
    public float[] TerrainFrequencies;
    public float[] PositionInWorld;
	public string ambiencetrackcenter;

    public int Tier;
}
