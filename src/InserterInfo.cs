/*
 * Inserter type data: local input and output offsets, arm part prefab names and pivot heights, the
 * swing extent in degrees, and the full and half swing durations.
 */
using System;
using UnityEngine;

public class InserterInfo : BuildingInfo
{
    public Vector3 InputSpot;
    public Vector3 OutputSpot;

    public string  part1Prefab;
    public string  part2Prefab;

    public float   angleExtent;

    public float   part1Offset = 0.375f;
    public float   part2Offset = 0.9583333f;

    public float TransportDurationFull;
    public float TransportDurationHalf;

    public override Type InstantiationType
    {
        get { return typeof(InserterCC); }
    }
}
