/*
 * Spawns objects by type name. Only the "SlimeSpawner" type does anything: it creates a "Slime" at
 * the spawner's object every 20 seconds.
 */
using Zenject;
using UnityEngine;
using UniRx;
using System;

[Serializable]
public class SpawnerController : WorldObjectController<SpawnerInfo>
{
	/// <summary>
	/// A start between -20 and 0 puts the first spawn somewhere in the first 20 seconds.
	/// </summary>
	float lastactiontime = -UnityEngine.Random.value*20;

	[Inject]
	private ObjectFactory objectFactory;
	[Inject]
	private ObjectTypeRepo objectTypeRepo;
	
	void Update()
	{
		switch (type.name)
		{
			case "SlimeSpawner":
				if (Time.time>lastactiontime+20)
				{
					objectFactory.Create(objectTypeRepo.Get("Slime"), gameObject);
					lastactiontime = Time.time;
				}
				break;
		}
	}
}
