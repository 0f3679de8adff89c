/*
 * Holds wind tuning values with defaults; InstantiationType names WindController.
 */
using System;

public class WindInfo : ComponentInfo
{
    public float Strength = 2.5f;
    public float RevertStrength = 0.75f;
    public float Dampening = 0.5f;
    public float Randomness = 0.5f;
    
    public override Type InstantiationType => typeof(WindController);
}
