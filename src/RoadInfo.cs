/*
 * Type settings for roads; they add nothing to BuildingInfo and instantiate RoadCC.
 */
using System;

public class RoadInfo : BuildingInfo
{
	public override Type InstantiationType
	{
		get { return typeof(RoadCC); }
	}
}
