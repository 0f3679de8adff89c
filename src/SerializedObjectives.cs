/*
 * Saves objective groups, their objectives and the names of unlocked buttons from the objective
 * watchdog, and rebuilds them on load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenject;

[System.Serializable]
public class SerializedObjectives
{
	public List<ObjectiveGroupInfo> objectiveGroupInfos;
	public List<ObjectiveInfo> objectiveInfos;
	public List<string> unlockedButtons;

	[InjectOptional] WelmeraButtonLockerHighlighter lockerHighlighter;
	[InjectOptional] ObjectiveWatchdog watchdog;
	[InjectOptional] WinLossTracker ui;

	public SerializedObjectives Serialize()
	{
		objectiveGroupInfos = watchdog.objectiveGroups.Select(og => og.info).ToList();
		// Objectives from all groups are merged into one list, ordered by group and then by their
		// order within each group.
		objectiveInfos = watchdog.objectiveGroups.SelectMany(og => og.objectives).Select(o => o.info).ToList();
		unlockedButtons = watchdog.UnlockedButtons;
		return this;
	}

	public IEnumerator Deserialize()
	{
		this.Inject();

		// Without a watchdog, loading does nothing. With one, the tracker is cleared before the
		// groups are recreated, and saved buttons are re-enabled only when a highlighter exists.
		if (watchdog != null)
		{
			ui.Clear();
			watchdog.InstantiateGroupsAndObjectives(objectiveGroupInfos, objectiveInfos);

			if (unlockedButtons != null && lockerHighlighter != null)
			{
				foreach (var name in unlockedButtons)
				{
					lockerHighlighter.SetButtonEnabled(name, true);
				}
			}
		}

		yield return null;
	}

}
