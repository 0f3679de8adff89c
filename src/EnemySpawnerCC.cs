/*
 * Spawns enemies around a building at a rate that ramps up. Each frame activation rises by
 * deltaTime/SpawnTimeToActivate, starting from 0.1 and capped at 1. Each spawn schedules the next
 * one SpawnInterval/activation seconds later. Each new enemy goes on a random non-null tile within
 * 3 of the building and is added to spawned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[Serializable]
public class EnemySpawnerCC : BuildingCC<EnemySpawnerInfo>
{
	public float nextspread;
	[Inject]
	private ObjectFactory objectFactory;
	[Inject]
	private ObjectTypeRepo objectTypeRepo;

	public float activation = 0.1f;
	public List<GameObject> spawned = new List<GameObject>();

	public void Update()
	{
		activation = Mathf.Clamp01(activation + Time.deltaTime/ type.SpawnTimeToActivate);
		SpawnNewEnemy();
	}

	private void SpawnNewEnemy()
	{
		if (Time.time > nextspread)
		{
			// With SpawnInterval 2, activation 0.5 gives a 4 second wait and full activation gives
			// 2 seconds.
			nextspread += type.SpawnInterval/activation;
			Tile nearest = tileManager.TilesAround(gameObject, 3).Where(ti => ti!=null).RandomOrDefault();
			if (nearest != null)
			{
				GameObject newObject = objectFactory.Create(objectTypeRepo.Get(type.SpawnType), nearest);
				spawned.Add(newObject);
			}
		}
	}

	public override void Init(EnemySpawnerInfo _type)
	{
		base.Init(_type);
		// The first spawn comes at a random point within one interval, so spawners created
		// together do not fire in step.
		nextspread = Time.time + UnityEngine.Random.value*type.SpawnInterval;
	}
}
