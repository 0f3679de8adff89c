/*
 * Saves one world object's name, type, faction, placement, mining content and
 * MetaWorldObjectController components, and rebuilds the object in two passes. FromWorld captures
 * a live object. DeserializeBase recreates it and registers it again. DeserializeComponents
 * restores the components and is meant to run after every object's base exists. The created object
 * is kept in a field between the passes, so DeserializeBase must run first on the same instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

[Serializable]
public class SerializableWorldObject
{
	public string name;
	public string type;
	public string faction;
	public string givenname;

	public List<string> mineableContentLeft;
	public int prefabNum;
	public Vector3 position;
	public Quaternion rotation;

	public List<SerializableComponent> components;

	GameObject go;

	[Inject] ObjectFactory objectFactory;

	[Inject] TileManager tileManager;
	[Inject] MetaRepositoryRegistrationService metaRepository;

	[Inject] DiContainer diContainer;
	[Inject] ObjectTypeRepo objectTypeRepo;

	public static SerializableWorldObject FromWorld(GameObject go)
	{
		if (go == null) return null;

		var o = new SerializableWorldObject();

		o.position = go.transform.position;
		o.rotation = go.transform.rotation;
		o.name = go.name;
		o.type = go.GetObjectType().name;
		o.faction = go.Meta().faction?.ToString();
		o.givenname = go.Meta().givenname;
		o.prefabNum = go.Meta().prefabNum;
		o.mineableContentLeft = go.Meta().mineableContentLeft;

		o.components = new List<SerializableComponent>();

		// Each MetaWorldObjectController on the object is saved as its class name together with
		// its fields as JSON.
		foreach (var c in go.GetComponents<MetaWorldObjectController>())
		{
			o.components.Add(new SerializableComponent()
			{
				type = c.GetType().Name,
				data = JsonUtility.ToJson(c)
			});
		}

		return o;
	}

	public GameObject DeserializeBase()
	{
		// The factory receives only the type, the x and z position and the faction; the exact
		// position, rotation and name are applied afterwards.
		go = objectFactory.Create(type, position.x, position.z, null, 0.0f, 0.0f, -1, faction.ToFaction(), true);
		if (go.Meta() == null)
			Debug.LogError(string.Format("{0}.Meta()", go));
		
		// The object is unregistered and picked up off its tile before it is renamed and moved,
		// then registered and dropped again under its saved name.
		metaRepository.UnRegister(go);
		var t = tileManager.Get(go);
		if (t != null)
		{
			t.ProcessPickup(go, null);
		}
		go.name = name;
		go.transform.position = position;
		go.transform.rotation = rotation;

		metaRepository.Register(go, objectTypeRepo.Get(type), faction != null ? faction.ToFaction() : null);

		go.Meta().givenname = givenname;
		go.Meta().prefabNum = prefabNum;

		var t2 = tileManager.Get(go);
		if (t2 != null)
		{
			t2.RegisterDrop(go);
		}

		if (go.Meta() == null)
			Debug.LogError(string.Format("{0}.Meta()", go));
		if (MetaRepository.GoDict[go.name] == null)
			Debug.LogError(string.Format("MetaRepository.GoDict[{0}]", go.name));

		return go;
	}

    public GameObject DeserializeComponents()
	{
		// Set once every object exists: creating another (Iron) may add content to this one (its
		// Soil), and the saved list already holds it.
		go.Meta().mineableContentLeft = mineableContentLeft;
		foreach (var component in components)
		{
			diContainer.Inject(component);
			component.Deserialize(go);
		}
		return go;
	}
}
