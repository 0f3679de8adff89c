/*
 * Controller for social buildings, with no behaviour beyond BuildingCC's seats and animation.
 */
using System;

[Serializable]
public class SocialBuildingCC : BuildingCC<SocialBuildingInfo>
{
}
