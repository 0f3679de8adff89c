/*
 * Defines the zeppelin depot building. On Start it spawns a ZeppelinUnit, gives it the depot's
 * faction and points the unit's depot back at itself. Start spawns only when no zeppelin is set.
 * The zeppelin reference is saved as a string and restored in a delayed step after
 * deserialization.
 */
using UnityEngine;
using System;
using Zenject;

public class ZeppelinDepotInfo : BuildingInfo
{
	public override System.Type InstantiationType => typeof(ZeppelinFactoryCC);
}
[System.Serializable] public class ZeppelinFactoryCC : BuildingCC<ZeppelinDepotInfo>, ISerializationCallbackReceiver
{
	[Inject] ObjectFactory objectFactory;
	[Inject] ObjectTypeRepo objectTypeRepo;

	public GameObject zeppelin;

	public void Start()
	{
		if (zeppelin == null)
		{
			zeppelin = objectFactory.Create(objectTypeRepo.Get("ZeppelinUnit"), gameObject);

			zeppelin.Meta().SetFaction(faction);
			// ZeppelinCC.Wander hovers around this depot.
			zeppelin.GetComponent<ZeppelinCC>().depot = this;
		}
	}

	[SerializeField] private string _zeppelin;

	public void OnBeforeSerialize()
	{
		SerializationUtil.GameObjectToString(zeppelin, ref _zeppelin);
	}

	public void OnAfterDeserialize()
	{
		DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
	}
	void OnDelayedDeserialize()
	{
		SerializationUtil.StringToGameObject(_zeppelin, ref zeppelin);
	}
}
