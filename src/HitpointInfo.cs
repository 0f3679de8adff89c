/*
 * Configures maximum hitpoints, regeneration per second and heal rate, and instantiates
 * HitpointCC.
 */
using System;

public class HitpointInfo : ComponentInfo
{
    public int MaxHitpoints = 10;
    public float RegenPerSecond = 0.01f;
    public int HealRate = 10;

    public override Type InstantiationType
    {
        get
        {
            return typeof(HitpointCC);
        }
    }
}
