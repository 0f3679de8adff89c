/*
 * Runs a map's objective groups. It builds groups and their objectives from the map's entries,
 * starts at most one waiting group per check, unlocks buttons as each group starts and declares a
 * win when groups finish. Init creates two timers whose lifetime is tied to the world controller.
 * While the world reports IsFinished, they update the wave tracker every second and look for a
 * startable group every half second. CreateObjectivesForMap must run first, because it records the
 * start time and fills objectiveGroups.
 */
using UnityEngine;
using System;
using Zenject;
using UniRx;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Analytics;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, -1)]
public class ObjectiveWatchdog {
    public List<ObjectiveGroup> objectiveGroups = new List<ObjectiveGroup>();
    /// <summary>
    /// Seconds that must pass after the last StartDelay call before any group may start, which
    /// paces successive group introductions.
    /// </summary>
    private const int MinimumTimeBetweenObjectives = 3;
    float lastmessage = 0;
    public List<string> UnlockedButtons = new List<string>();
    float startTime;

    [Inject]
    MapInfo mapInfo;
    [Inject]
    WinLossTracker ui;
    [Inject]
    WorldController worldController;
    [Inject]
    WaveTracker waveTracker;
    [Inject]
    WinLossExecutor executor;
    [Inject]
    private WelmeraButtonLockerHighlighter lockerHighlighter;
    [Inject]
    private DiContainer diContainer;
    [Inject]
    private ObjectiveFactory objectiveFactory;

    [Inject]
    private void Init()
    {
        // AddTo ties each subscription's lifetime to worldController. The Where filter keeps the
        // timers idle until IsFinished is true.
        Observable.Interval(TimeSpan.FromSeconds(1)).Where(_ => worldController.IsFinished).SubscribeVoid(waveTracker.Update).AddTo(worldController);
        Observable.Interval(TimeSpan.FromSeconds(0.5)).Where(_ => worldController.IsFinished).SubscribeVoid(CheckForStartableObjectiveGroup).AddTo(worldController);
    }

    internal void StartDelay()
    {
        lastmessage = Time.time;
    }

    public void CreateObjectivesForMap()
    {
        IEnumerable<ObjectiveGroupInfo> objectiveGroupInfos = mapInfo.CIs<ObjectiveGroupInfo>();
        IEnumerable<ObjectiveInfo> objectiveInfos = mapInfo.CIs<ObjectiveInfo>();
        startTime = Time.time;
        TrackTutorialStart(objectiveGroupInfos);
        InstantiateGroupsAndObjectives(objectiveGroupInfos, objectiveInfos);
       
    }

    private void TrackTutorialStart(IEnumerable<ObjectiveGroupInfo> objectiveGroupInfos)
    {
        // Picks the smallest tutorial number other than -1; numbers -1, 3 and 2 give 2. With none
        // left, FirstOrDefault yields 0 and no event is sent.
        int tutorialnum = objectiveGroupInfos.Select(i => i.tutorialnum).Where(i => i != -1).OrderBy(i => i).FirstOrDefault();
        if (tutorialnum != 0)
        {
            AnalyticsEvent.TutorialStart(tutorialnum.ToString(), null);
        }
    }

    public void InstantiateGroupsAndObjectives(IEnumerable<ObjectiveGroupInfo> objectiveGroupInfos, IEnumerable<ObjectiveInfo> objectiveInfos)
    {
        // Any earlier group list is replaced. Each objective joins the first group with a matching
        // groupid, and objectives with no matching group are dropped.
        objectiveGroups = objectiveGroupInfos.Select(ogi => new ObjectiveGroup() { info = ogi }).ToList();
        foreach (Objective o in objectiveInfos.Select(objectiveFactory.Create))
        {
            IEnumerable<ObjectiveGroup> matchingGroups = objectiveGroups.Where(g => g.info.groupid == o.info.groupid);
            ObjectiveGroup group = matchingGroups.FirstOrDefault();
            if (group == null)
            {
                continue;
            }
            group.objectives.Add(o);
        }
    }

    void CheckForStartableObjectiveGroup()
    {
        // Groups are tried in list order, and only the first startable one starts on each tick.
        ObjectiveGroup startableObjectiveGroup = objectiveGroups.Where(ObjectiveGroup.IsNotActive).Where(CanStart).FirstOrDefault();
        if (startableObjectiveGroup != null)
            StartObjectiveGroup(startableObjectiveGroup);
    }

    void StartObjectiveGroup(ObjectiveGroup og)
    {
        Debug.Log("Starting objective group " + og.info.name + " " + og.info.IntroText);
        // StartDelay resets the pacing clock before the group starts. Setting active makes
        // IsNotActive exclude the group from later checks.
        StartDelay();
        UnlockButtonsForObjectiveGroup(og);
        og.active = true;
        ui.CreateUIForObjectiveGroup(og);
    }

    bool CanStart(ObjectiveGroup og)
    {
        if (og.info.waitfor != string.Empty && og.info.waitfor != null)
        {
            // SingleOrDefault throws if two groups share the awaited id. A waitfor id with no
            // matching group does not block, and because finished groups are removed in
            // OnGroupDone, waiting on one of them no longer blocks either.
            ObjectiveGroup tofinish = objectiveGroups.SingleOrDefault(g => g.info.groupid == og.info.waitfor);
            if (tofinish != null && !tofinish.complete)
                return false;
        }
        // A WaitForSeconds of 0 disables this delay; a value of 10 blocks until ten seconds after
        // CreateObjectivesForMap ran.
        if (og.info.WaitForSeconds != 0 && Time.time - startTime < og.info.WaitForSeconds)
        {
            return false;
        }
        if (Time.time < lastmessage + MinimumTimeBetweenObjectives)
        {
            return false;
        }
        return true;
    }

    void UnlockButtonsForObjectiveGroup(ObjectiveGroup og)
    {
        if (og.info == null)
        {
            throw new NullReferenceException("og.info");
        }
        if (og.info.UnlockButtons != null)
        {
            // Unlocked ids are kept in UnlockedButtons as well as being enabled on the locker
            // highlighter.
            UnlockedButtons.AddRange(og.info.UnlockButtons);
            foreach(string s in og.info.UnlockButtons)
            {
                lockerHighlighter.SetButtonEnabled(s, true);
            }
        }
    }

    internal void OnGroupDone(ObjectiveGroup objectiveGroup)
    {
        Debug.Log("Finishing objective group " + objectiveGroup.info.name  + " " + objectiveGroup.info.IntroText);
        // The finished group is removed first, so a win comes when no groups remain or every
        // remaining one is complete.
        objectiveGroups.Remove(objectiveGroup);
        Debug.Log("objectiveGroups.Count() = " + objectiveGroups.Count());
        Debug.Log("objectiveGroups.All(og => og.complete) = " + objectiveGroups.All(og => og.complete));
        if (objectiveGroups.Count() == 0 || objectiveGroups.All((og) => og.complete))
        {
            executor.Win();
        }
    }
}
