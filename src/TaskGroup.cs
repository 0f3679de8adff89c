/*
 * Defines task-group data read from data containers and a repository that gathers all of them.
 * Entries can be looked up by name, or listed sorted by Priority.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using System.Linq;

public class TaskGroupInfo : ComponentInfo
{
	public float ExperienceFactor;
	public float Priority;
	public int DefaultPriority;
	public int DefaultPriorityForAnimals;
	public string Icon;
	[Inject] private readonly Lazy<Localization> localization;
	public bool Selectable = true;

	public string LocalizedName { get { return localization.Value.Get("TaskGroup." + name); } }
	public string LocalizedDesc { get { return localization.Value.Get("TaskGroup." + name + ".Desc"); } }
}

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class TaskGroupRepo
{
	public TaskGroupInfo[] taskgroups;


	[Inject]
	TaskGroupRepo(DataRepo dataRepo)
	{
		taskgroups = dataRepo.DataContainers.SelectMany(dc => dc.CIs<TaskGroupInfo>()).ToArray();
    }
	/// <summary>
	/// Each access builds a new list in ascending Priority order.
	/// </summary>
	public List<TaskGroupInfo> TaskGroupsByPriority { get { return taskgroups.OrderBy(tg => tg.Priority).ToList(); } }


	public TaskGroupInfo Get(string s)
    {
		// A null or empty name gives null without logging.
		if (s == null || s == string.Empty) return null;
		// With duplicate names, the entry from the earlier container wins.
		var t = taskgroups.FirstOrDefault(tg => tg.name == s);
		if (t == null) Debug.LogError(string.Format("TaskGroupInfo for name {0} not found.", s));
		return t;
	}
}
