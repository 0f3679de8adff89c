/*
 * A defensive tower. Each frame it picks the closest hostile actor within Range, turns toward it,
 * and fires a projectile when the CanFire cooldown allows. Projectiles are created at the tower
 * with their target and source set, and their own controller handles flight and damage. Init also
 * places a separate tower base model at the tower's position, under the same parent.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[Serializable]
public class TowerCC : BuildingCC<TowerInfo>
{
	[NonSerialized]
	public GameObject towerbase;
	[Inject]
	private ObjectFactory objectFactory;
	[Inject]
	private ObjectTypeRepo objectTypeRepo;
	[Inject]
	private VoxelModel voxTemplateApplier;
	[Inject]
	private ReactiveCollection<ActorCC> actorCollection;

	private ActorCC GetEnemy()
	{
		// A tower without a faction never finds a target.
		if (faction == null) return null;
		Faction f = faction;
		// Range is compared squared: Range 5 accepts actors whose squared distance is below 25.
		return actorCollection.Where(ac => f.isHostile(ac.faction))
			.Where(ac => ExtGameObject.Dist2(ac, this) < type.Range*type.Range)
			.OrderBy(ac => ExtGameObject.Dist2(ac, this))
			.FirstOrDefault();
	}

	[NonSerialized]
	private float lastShot = float.MinValue;

	/// <summary>
	/// True once 1/FireFrequency seconds have passed since the last shot, which it then records.
	/// </summary>
	public bool CanFire()
	{
		// For example, FireFrequency 2 gives a 0.5 second cooldown.
		if (Time.time - lastShot < 1f / type.FireFrequency)
		{
			return false;
		}
		lastShot = Time.time;
		return true;
	}

	private void Fire(GameObject enemy)
	{
		GameObject projectile = objectFactory.Create(objectTypeRepo.Get(type.ProjectileType), gameObject);
		projectile.GetComponent<ProjectileCC>().launchedat = enemy;
		projectile.GetComponent<ProjectileCC>().launchedfrom = gameObject;
	}


	/// <summary>
	/// Faces the target and fires whenever CanFire allows.
	/// </summary>
	public void Update()
	{
		ActorCC enemy = GetEnemy();
		if (enemy != null)
		{
			gameObject.transform.LookAt(enemy.gameObject.transform.position);

			if (CanFire())
			{
				Fire(enemy.gameObject);
			}
		}
	}

	public override void Init(TowerInfo _type)
	{
		base.Init(_type);
		towerbase = voxTemplateApplier.Instantiate(objectTypeRepo.Get("TowerBase").modelInfo.PrefabFull);
		// The base shares the tower's parent rather than being its child, so LookAt turns the
		// tower but not the base.
		towerbase.transform.parent = gameObject.transform.parent;
		towerbase.transform.position = gameObject.transform.position;
	}
}
