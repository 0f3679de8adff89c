/*
 * Holds bird flight speed and height above ground, and instantiates BirdCC.
 */
using System;

public class BirdInfo : ComponentInfo
{
    public float Speed = 1;
    public float Height = 3;

    public override Type InstantiationType
    {
        get
        {
            return typeof(BirdCC);
        }
    }
}
