/*
 * Damage and speed for projectiles. Prefab looks up this type's own entry by name in the lazily
 * injected repository and returns the first template of its first variant.
 */
using System;
using Object = UnityEngine.Object;
using Zenject;

public class ProjectileInfo : ComponentInfo
{
	public float Damage;
	public float Speed;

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
		get { return typeof(ProjectileCC); }
	}
}
