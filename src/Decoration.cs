/*
 * Decoration building type carrying a Value, default 1, instantiated as an empty DecorationCC.
 */
using System;
using UnityEngine;

public class DecorationInfo: BuildingInfo {
    public float Value=1;
    public override Type InstantiationType => typeof(DecorationCC);
}

[Serializable]
public class DecorationCC: BuildingCC<DecorationInfo> {
}
