/*
 * Type settings for social buildings; they add nothing to BuildingInfo and instantiate
 * SocialBuildingCC.
 */
using System;

public class SocialBuildingInfo : BuildingInfo
{
	public override Type InstantiationType
	{
		get { return typeof(SocialBuildingCC); }
	}
}
