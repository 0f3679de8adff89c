/*
 * Settings for towers: range, fire rate, damage, and the name of the projectile type fired. Prefab
 * looks up this type's own first template through the lazily injected repository.
 */
using System;
using Zenject;

public class TowerInfo : BuildingInfo
{
	public int EnergyPerShot = 0;
	public float Range;
	public float FireFrequency;
	public float Damage;
	public string ProjectileType;

	[Inject]
	private Zenject.Lazy<ObjectTypeRepo> objectTypeRepo;

	public VoxTemplate Prefab
	{
		get
		{
			return objectTypeRepo.Value.Get(name).modelInfo.Prefabs[0][0];
		}
	}
	public override Type InstantiationType
	{
		get { return typeof(TowerCC); }
	}
}
