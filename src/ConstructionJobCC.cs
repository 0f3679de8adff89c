/*
 * Marks an object as still under construction. Start registers the job in the shared
 * constructionJobs collection and stops child particle systems. It then disables child lights and
 * the object's other MonoBehaviours, and draws the object at 0.6 opacity. ConsumeIngredients and
 * RestoreIngredients fade the gathered ingredient objects out and back in. Build destroys those
 * ingredients, turns the disabled behaviours and particles back on, realises any claim, refreshes
 * any road, and removes this component. Serialization stores the type name and the ingredient
 * references as strings and resolves them again after loading.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

[Serializable]
public class ConstructionJobCC : WorldObjectController<BuildingRecipeInfo>, ISerializationCallbackReceiver, IArrowCreator
{
	public float progress;
	public List<GameObject> ingredients;
	[NonSerialized]
	private List<Behaviour> toDeactivate;
	[Inject]
	private ObjectDestroyer objectDestroyer;
	[Inject]
	private ObjectTypeRepo objectTypeRepo;
	[Inject]
	private Signal.ParticleEvent particleEvent;
	[Inject]
	private ReactiveCollection<ConstructionJobCC> constructionJobs;

	[SerializeField]
	private List<string> _ingredients;
	[SerializeField]
	private string _type;

	void Start ()
	{
		GetComponentsInChildren<ParticleSystem>().ForEach(ps => ps.Stop());
		constructionJobs.Add(this);
		toDeactivate = new List<Behaviour>();
		toDeactivate.AddRange(GetComponentsInChildren<Light>());
		toDeactivate.AddRange(GetComponents<MonoBehaviour>());
		// This job is taken out of the list so that it keeps running while the rest of the
		// building is switched off.
		toDeactivate.Remove(this);
		foreach (Behaviour b in toDeactivate)
		{
			b.enabled = false;
		}
		ExtGameObject.MakeTransparent(gameObject, 0.6f);
		// Transparency is applied now and again two frames later.
		Observable.TimerFrame(2).Subscribe(i =>
		{
			ExtGameObject.MakeTransparent(gameObject, 0.6f);
		});
	}

	void OnDisable()
	{
		constructionJobs.Remove(this);
	}
	

	public void ConsumeIngredients()
	{
		foreach (GameObject ing in ingredients)
		{
			if (ing != null)
			{
				ExtGameObject.MakeTransparent(ing, 0.6f);
			}
		}
	}

	public void RestoreIngredients()
	{
		foreach (GameObject ing in ingredients)
		{
			if (ing != null)
			{
				ExtGameObject.MakeTransparent(ing, 1f);
			}
		}
	}

	public void Build(ActorCC actor)
	{
		particleEvent.Fire("BuildParticleSystem", gameObject);
		foreach (GameObject ing in ingredients)
		{
			if (ing != null)
			{
				objectDestroyer.Destroy(ing);
			}
		}
		foreach (Behaviour b in toDeactivate)
		{
			b.enabled = true;
		}
		gameObject.GetComponentsInChildren<ParticleSystem>().ForEach(ps => ps.Play());

		ClaimCC claim = gameObject.GetComponent<ClaimCC>();
		if (claim != null)
		{
			claim.RealiseClaim();
		}
		RoadCC road = gameObject.GetComponent<RoadCC>();
		if (road != null)
		{
			road.UpdateModel();
		}
		// Destroying this enabled component also runs OnDisable, which removes it from
		// constructionJobs.
		Destroy(this);
	}

	public void OnCreateArrows(ArrowManager am)
	{
		var ws = GetComponent<ManualWorkshopCC>();
		if (ws != null)
		{
			ws.OnCreateArrows(am);
		}
	}

	public void OnBeforeSerialize()
	{
		_type = type.name;
		if(ingredients!=null){
			SerializationUtil.GameObjectListToString(ingredients, ref _ingredients);
		}
	}

	public void OnAfterDeserialize()
	{
		// Injection has to come first because objectTypeRepo turns the saved name back into a
		// recipe on the next line.
		this.Inject();
		type = objectTypeRepo.Get(_type).recipeInfo;
		if(_ingredients!=null){
			SerializationUtil.StringToGameObjectList(_ingredients, ref ingredients);
		} else {
			// With no saved names, an empty list stops the ingredient loops from failing on null.
			ingredients = new List<GameObject>();
		}
	}
}
