/*
 * Workshop type whose buildings get a ManualWorkshopCC component.
 */
using System;

public class ManualWorkshopInfo : AbstractWorkshopInfo
{
	public override Type InstantiationType => typeof(ManualWorkshopCC);
}
