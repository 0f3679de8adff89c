/*
 * Workshop type whose buildings get an AutomaticWorkshopCC component.
 */
using System;

public class AutomaticWorkshopInfo : AbstractWorkshopInfo
{
	public override Type InstantiationType => typeof(AutomaticWorkshopCC);
}
