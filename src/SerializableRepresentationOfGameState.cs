/*
 * Collects the saved game state (objects, map, fog of war, objectives and zones) into one
 * serializable record, with each part built by a helper created through the container. Serialize
 * fills the five parts in order and logs any exception, so parts after a failing one keep their
 * previous values. Deserialize is a coroutine that injects the parts and then restores them one
 * after another.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenject;

[System.Serializable]
public class SerializableRepresentationOfGameState
{
	public SerializedGameObjects objects;
	public SerializedMap map;
	public SerializedFogOfWar fow;
	public SerializedObjectives objectives;
	public SerializedZones zones;

	[Inject] DiContainer diContainer;
	[Inject] Signal.LoadingPhaseChanged loadingPhaseChanged;
	[InjectOptional] LoadingScreenController loadingScreenController;
	[InjectOptional] InfoPanelController infoPanelController;


	public void Serialize()
	{
		try
		{

			SerializeObjects();
			SerializeMap();
			SerializeFoW();
			SerializeObjectives();
			SerializeZones();
		}
		catch (Exception ex)
		{
			Debug.LogError("Error in Serialize(): " + ex);
		}
	}

	void SerializeZones()
	{
		zones = diContainer.Instantiate<SerializedZones>().Serialize();
	}

	void SerializeObjectives()
	{
		objectives = diContainer.Instantiate<SerializedObjectives>().Serialize();
	}

	void SerializeFoW()
	{
		fow = diContainer.Instantiate<SerializedFogOfWar>().Serialize();
	}

	void SerializeMap()
	{
		map = diContainer.Instantiate<SerializedMap>().Serialize();
	}

	void SerializeObjects()
	{
		objects = diContainer.Instantiate<SerializedGameObjects>().Serialize();
	}

	public IEnumerator Deserialize()
	{
		this.Inject();

		// Parts read back from JSON carry no services, so each one is injected before its own
		// Deserialize runs.
		diContainer.Inject(map);
		diContainer.Inject(fow);
		diContainer.Inject(objects);
		diContainer.Inject(objectives);
		diContainer.Inject(zones);

		// The map comes first so that tiles exist before zones and objects look them up; fog of
		// war is restored last.
		yield return map.Deserialize();
		yield return zones.Deserialize();
		yield return objects.Deserialize();
		yield return objectives.Deserialize();
		yield return fow.Deserialize();


	}
}
