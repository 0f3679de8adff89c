/*
 * Tracks which actors live in a house. AddInhabitant links an actor and the house both ways and
 * fires a change signal. Update drops destroyed inhabitants, and Free reports whether there is
 * spare capacity. Inhabitants are saved as string references and resolved through a delayed
 * callback after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

[Serializable]
[RequireComponent(typeof(VoxelModel))]
public class HouseCC : BuildingCC<HouseInfo>, ISerializationCallbackReceiver
{
	[Inject]
	private Signal.HouseInhabitantsChanged houseInhabitantsChanged;

	public List<ActorCC> inhabitants = new List<ActorCC>();

	[SerializeField]
	private List<string> _inhabitants;

	public static bool Free(HouseCC house)
	{
		return house.inhabitants.Count < house.type.HousingCapacity;
	}

	public bool AddInhabitant(ActorCC a)
	{
		// An actor already housed anywhere, or already listed here, is refused with false.
		// Capacity is not checked here; Free does that.
		if (a.house != null || inhabitants.Contains(a))
		{
			return false;
		}
		a.house = this;
		inhabitants.Add(a);
		houseInhabitantsChanged.Fire();
		return true;
	}

	void Update()
	{
		for (int i = 0; i < inhabitants.Count; i++)
		{
			// Unity's overloaded equality makes destroyed actors compare equal to null.
			if (inhabitants[i] == null)
			{
				inhabitants.RemoveAt(i);
			}
		}
	}

	public override void Init(HouseInfo _type)
	{
		base.Init(_type);
	}

	public void OnBeforeSerialize()
	{
		SerializationUtil.MonoBehaviourListToString(inhabitants, ref _inhabitants);
	}

	public void OnAfterDeserialize()
	{
		this.Inject();
		// Names are resolved later through the scheduled callback rather than during
		// deserialization.
		DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
	}

	private void OnDelayedDeserialize()
	{
		SerializationUtil.StringToMonoBehaviourList(_inhabitants, ref inhabitants);
	}
}
