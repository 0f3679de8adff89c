/*
 * Settings for houses: how many inhabitants fit, whether colonists and animals are allowed, and a
 * quality factor. Instances create HouseCC controllers.
 */
using System;

public class HouseInfo : BuildingInfo
{
	public int HousingCapacity;
	public bool AllowColonists = true;
	public bool AllowAnimals = false;
	public float HousingQuality = 1f;
		
	public override Type InstantiationType
	{
		get { return typeof(HouseCC); }
	}
}
