/*
 * Holds need and task data types read from data containers. NeedType gives localized name and
 * description keys. NeedRepo collects every NeedType from all containers into one array when it is
 * constructed.
 */
using System.Linq;
using UnityEngine;
using Zenject;
using ChartAndGraph;

public class NeedType : ComponentInfo
{
    public float lowBelow;
    public float criticalBelow;
    public float changePerMinute;
    public bool onlyAffectsPlayerControlledActors;
    public bool AffectsAnimals = true;
    public string icon;
    public string[] ActionsToSolve;
    /// <summary>
    /// The lookup key is "Need." plus the name, and the description adds ".Desc".
    /// </summary>
    public string localizedName { get { return localization.Value.Get("Need." + name); } }
    public string localizedDesc { get { return localization.Value.Get("Need." + name + ".Desc"); } }
    /// <summary>
    /// Lazy resolves Localization only on first access of a localized property.
    /// </summary>
    [Inject] private readonly Lazy<Localization> localization;
}

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class NeedRepo
{
	public NeedType[] Needs;


	[Inject]
	NeedRepo(DataRepo dataRepo)
	{
		// The array is filled in container order and is not deduplicated.
		Needs = dataRepo.DataContainers.SelectMany(dc => dc.CIs<NeedType>()).ToArray();
    }
}
