/*
 * Belt type data: local travel Direction and Speed in tiles per second, defaulting to one tile per
 * three seconds.
 */
using System;
using UnityEngine;

public class ConveyorBeltInfo : BuildingInfo
{
    public string  Type;
    public Vector3 Direction;
    public float   Speed = 1f / 3f;

    public override Type InstantiationType
    {
        get { return typeof(ConveyorBeltCC); }
    }
}
