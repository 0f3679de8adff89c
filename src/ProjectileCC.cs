/*
 * Moves a projectile toward its target each frame at the type's Speed, turning to face it every
 * frame so that it follows a moving target. Within hitdistance the projectile destroys itself and
 * deals its rounded Damage to the target's HitpointCC, if the target has one. With no target it
 * stays still. Serialization is handled by ReflectionSerializer.
 */
using System;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

[Serializable]
public class ProjectileCC : WorldObjectController<ProjectileInfo>, ISerializationCallbackReceiver
{
	public GameObject launchedfrom;
	public GameObject launchedat;
	[Inject]
	private ObjectDestroyer objectDestroyer;

	public float hitdistance=0.25f;

	[SerializeField]
	private string _launchedfrom;
	[SerializeField]
	private string _launchedat;

	void Update()
	{
		if (launchedat == null) return;
		gameObject.transform.LookAt(launchedat.gameObject.transform.position);

		gameObject.transform.position += gameObject.transform.forward * Time.deltaTime * type.Speed;

		// Comparing squared distances avoids a square root; 0.25 becomes a threshold of 0.0625.
		if (ExtGameObject.Dist2(launchedat, gameObject) < hitdistance*hitdistance)
		{
			Hit();
		}
	}

	private void Hit()
	{
		objectDestroyer.Destroy(gameObject);
		HitpointCC hitpointCc = launchedat.GetComponent<HitpointCC>();
		if (hitpointCc != null)
		{
			hitpointCc.Damage(Mathf.RoundToInt(type.Damage), false);
		}
	}

	public void OnBeforeSerialize()
	{
		ReflectionSerializer.Serialize(this);
	}

	public void OnAfterDeserialize()
	{
		ReflectionSerializer.Deserialize(this);
	}
}
