/*
 * Type settings for walls, derived directly from ComponentInfo rather than BuildingInfo, and
 * instantiating WallCC.
 */
using System;

public class WallInfo : ComponentInfo
{
	public override Type InstantiationType
	{
		get { return typeof(WallCC); }
	}
}
