/*
 * Rally building type whose instances are plain RallyCC buildings with no added behaviour.
 */
using System;
using Zenject;

public class RallyInfo : BuildingInfo {
    public override Type InstantiationType => typeof (RallyCC);
}

public class RallyCC : BuildingCC<RallyInfo> {
}
