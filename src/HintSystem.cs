/*
 * Periodically selects the next tutorial hint and sends it as a TutorialMessage. Awake creates one
 * instance of every AbstractHint subclass in the assembly through the container, so their fields
 * get injected. Initialize records the start time and checks the list every 15 seconds. A hint
 * that is shown is removed, so each appears at most once.
 */
using Zenject;
using System.Collections.Generic;
using UnityEngine;
using Signal;
using System;
using System.Linq;
using UniRx;

[ Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, 1 ) ]
public class HintSystem: MonoBehaviour
{
    [Inject] TutorialMessage message;
    [Inject] DiContainer container;
    [Inject] Localization localization;
    [Inject] PlayerSettings playerSettings;

    List<AbstractHint> tutorials;
    private float startTime;

    void Awake () {
        tutorials = typeof(HintSystem).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(AbstractHint))).Select(t => (AbstractHint)container.Instantiate(t)).ToList();
    }

    public void Initialize()
    {
        startTime = Time.time;
        Observable.Interval(TimeSpan.FromSeconds(15))
                  .Subscribe(CheckNextTutorial)
                  .AddTo(this);
    }

    void CheckNextTutorial(long time)
    {
        // The first hint in list order wins if its condition holds and its Earliest seconds of
        // Time.time have passed since Initialize. For example, a hint with Earliest 60 is skipped
        // for the first 60 seconds. Hints blocked by ShowHints or a null LocString stay in the
        // list for later checks.
        AbstractHint nextTutorial = tutorials.FirstOrDefault(t => t.Condition() && t.Earliest() <= (Time.time - startTime));
        if (nextTutorial != null && nextTutorial.LocString() != null && playerSettings.ShowHints)
        {
            tutorials.Remove(nextTutorial);
            Debug.Log("nextTutorial.LocString() = " + nextTutorial.LocString());
            MessageInfo info = new MessageInfo
            {
                text = localization.Get(nextTutorial.LocString()), 
                icon = "Help",
                jingle = false,
                place = nextTutorial.Place()
            };
            message.Fire(info);
        }
    }
}
