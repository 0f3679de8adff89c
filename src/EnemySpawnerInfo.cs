/*
 * Settings for an enemy spawner building, whose instances create EnemySpawnerCC controllers.
 */
using System;

public class EnemySpawnerInfo : BuildingInfo
{
	public float SpawnInterval = 1;
	public string SpawnType;
	public float SpawnTimeToActivate;
		
	public override Type InstantiationType
	{
		get { return typeof(EnemySpawnerCC); }
	}
}
