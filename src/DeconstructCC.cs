/*
 * Marks an object for tear-down. Start registers the job in the shared deconstructionJobs
 * collection and attaches a "markMine" marker as a child. The marker is raised to the model's
 * height when the object has a type. Deconstruct returns each ingredient the recipe was built
 * from, with probability recoveryChance, to the nearest free tile within range 30. It then
 * destroys the marker and the object.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

[Serializable]
public class DeconstructCC : MetaWorldObjectController
{
	[NonSerialized]
	public GameObject mark;
	[Inject]
	private ObjectFactory objectFactory;
	[Inject]
	private ObjectDestroyer objectDestroyer;
	[Inject]
	private TileManager tileManager;
	[Inject]
	private RecipieUtil recipieUtil;
	[Inject]
	private ReactiveCollection<DeconstructCC> deconstructionJobs;

	/// <summary>
	/// Random.value is compared against this per ingredient; at 0 no ingredient is ever returned.
	/// </summary>
	public float recoveryChance = 1;

	void Start ()
	{
		deconstructionJobs.Add(this);
		mark = objectFactory.Create("markMine", 0, 0, null, 0, 0, -1, null, true);
		mark.transform.SetParent(gameObject.transform, false);
		mark.transform.localPosition = Vector3.zero;

		var ot = gameObject.GetObjectType();
		if (ot != null)
		{
			mark.transform.localPosition = ot.modelInfo.Height*Vector3.up;
		}
	}

	public void OnDestroy()
	{
		if (mark.Meta() != null)
		{
			objectDestroyer.Destroy(mark);
		}
		deconstructionJobs.Remove(this);
		Destroy(this);
	}

	public void Deconstruct(ActorCC actor)
	{
		var recipeInfo = gameObject.Meta().type.recipeInfo;
		if (recipeInfo != null)
		{
				var builtFrom = recipieUtil.BuiltFrom(recipeInfo);
				foreach (var ingredient in builtFrom)
				{
					if (UnityEngine.Random.value < recoveryChance)
					{
						// A free tile is looked up again for each ingredient.
						Tile tile = tileManager.NearestTileWhere(gameObject, Tile.Free, maxrange:30);
						GameObject spawned = objectFactory.Create(ingredient, tile);
					}
				}
		}
		if(mark != null){
			objectDestroyer.Destroy(mark);
		}
		objectDestroyer.Destroy(gameObject);
	}
}
