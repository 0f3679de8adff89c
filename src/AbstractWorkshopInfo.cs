/*
 * Describes a workshop type: spot offsets, box flags, animation mode and the recipes it may make.
 * Recipes are fetched once from the repository, ordered by output and cached. A recipe is allowed
 * when its comma-separated Workshops list names this type, or any type in InheritRecipiesFrom,
 * compared in lower case.
 */
using System.Linq;
using Zenject;
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract partial class AbstractWorkshopInfo : BuildingInfo
{
	[Inject]
	private Zenject.Lazy<WorkshopRecipeRepository> recipieRepo;

	public Vector3[] inputSpots;
	public Vector3[] outputSpots;
	public bool SpawnInputBoxes;
	public bool SpawnOutputBoxes;
	public int AnimationMode;

	private Recipe[] _recipies;

	public IEnumerable<Recipe> recipies => _recipies ?? (_recipies = recipieRepo.Value.RecipiesForWorkshop(this).OrderBy(r => r.output).ToArray());

	public string InheritRecipiesFrom;

	public bool CanProduceRecipie(WorkshopRecipeInfo recipie)
	{
		var workshops = (recipie.Workshops ?? string.Empty).ToLower().CommaSplit();
		return CanProduceRecipieDirect(workshops) || CanProduceRecipieViaInheritance(workshops);
	}

	private bool CanProduceRecipieDirect(string[] recipieWorkshops)
	{
		return recipieWorkshops.Contains(name.ToLower());
	}

	/// <summary>
	/// True when a workshop named in InheritRecipiesFrom may make the recipe.
	/// </summary>
	private bool CanProduceRecipieViaInheritance(string[] recipieWorkshops)
	{
		return (InheritRecipiesFrom ?? string.Empty).ToLower().CommaSplit().Any(recipieWorkshops.Contains);
	}

	/// <summary>
	/// Max throws on an empty sequence, so this needs at least one recipe.
	/// </summary>
	public int MaxInputs => recipies.Select(r => r.inputs.Length).Max();

	public IEnumerable<ObjectType> PossibleOutputs => recipies.NotNull().Select(r => r.output);

	/// <summary>
	/// First throws when no recipe makes t; repeated inputs are reported once.
	/// </summary>
	public IEnumerable<ObjectType> RequiredInputsFor(ObjectType t) => recipies.First(r => r.output == t).inputs.Distinct();

	public string producedHere => PossibleOutputs.Select(o => o.localizedName).Distinct().Cat(", ") ?? string.Empty;
}
