/*
 * Drives the UI for one objective group. When every objective reports done, the group updater
 * plays a jingle, marks the group complete, tells the watchdog, dims the text, posts any outro
 * message, closes intro messages and fades out after three seconds. Per-objective updaters refresh
 * their text on each objective's event stream, at most once per frame, and dim once done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;


[Serializable]
public class ObjectiveGroup {
	public ObjectiveGroupInfo info;
	public List<Objective> objectives = new List<Objective>();
	public bool active;
	public bool complete;

	public static bool IsNotActive(ObjectiveGroup og) {
		return !og.active;
	}
}

public class ObjectiveGroupUpdater : MonoBehaviour {
	[Inject]
	Localization localization;
	[Inject]
	ObjectiveWatchdog watchdog;
	public ObjectiveGroup objectiveGroup;
	List<MessagePanelController> intromessages;
	[Inject]
	Signal.SoundEvent soundEvent;
	[Inject]
	Signal.EventHappened eventHappened;

	void Start() {
		// Zip emits only after every done stream has emitted true, and because each flag stays
		// true once set, that means all objectives are finished.
		objectiveGroup.objectives.Select(o => o.done.Where(done => done)).Zip().SubscribeVoid(AllFinished).AddTo(this);
	}

	void AllFinished() {
		soundEvent.Fire("JingleObjectiveComplete", null);
		PublishFinish();
		CloseUI();
		TrackTutorials();
	}

	void CloseUI() {
		TMPro.TextMeshProUGUI textfield = GetComponentInChildren<TMPro.TextMeshProUGUI>();                                         
		// Dimming needs a text component among the children; without one this throws before the
		// outro and closing steps run.
		if (textfield == null) throw new NullReferenceException("textfield");
		textfield.color = new Color(1, 1, 1, 0.5f);
		if (objectiveGroup != null && objectiveGroup.info.OutroText != null) {
			eventHappened.Fire(new MessageInfo {
				text = localization.Get(objectiveGroup.info.OutroText)
			});
		}
		if (intromessages != null) foreach (var msg in intromessages.NotNull()) {
				msg.Close();
			}
		// The fade-out starts three seconds after completion, run through the main thread
		// dispatcher.
		Observable.Timer(TimeSpan.FromSeconds(3)).Subscribe((_) => {
			MainThreadDispatcher.StartCoroutine(Util.FadeOut(this.gameObject));
		});
	}

	void TrackTutorials() {
		// A tutorialnum of -1, the default, sends no analytics step.
		if (objectiveGroup.info.tutorialnum != -1) {
			UnityEngine.Analytics.AnalyticsEvent.TutorialStep(objectiveGroup.info.tutorialnum, objectiveGroup.info.groupid);
		}
	}

	void PublishFinish() {
		objectiveGroup.complete = true;
		watchdog.StartDelay();
		watchdog.OnGroupDone(objectiveGroup);
	}
}

public class ObjectiveUpdater : MonoBehaviour {
	public Objective objective;
	public TMPro.TextMeshProUGUI text;
	[Inject]
	DiContainer Container;

	TooltipInfo GenTooltip() {
		return new TooltipInfo(objective.TextGen(), objective.DescGen());
	}
	void Start() {
		text = GetComponent<TMPro.TextMeshProUGUI>();
		Container.InstantiateComponent<TooltipShower>(gameObject).Init(GenTooltip, "Help");
		StartCoroutine(Util.FadeIn(this.gameObject));
		// The first update runs immediately, so the text is correct before any event arrives.
		ExecuteUpdate();
		// SampleFrame(1) allows at most one refresh per frame, however many events fire.
		objective.ObserveEvents().SampleFrame(1).SubscribeVoid(() => {
			ExecuteUpdate();
		}).AddTo(this);
		objective.done.Where(done => done).Subscribe((done) => {
			this.text.color = new Color(1, 1, 1, 0.5f);
		});
	}

	void ExecuteUpdate() {
		objective.Update();
		this.text.text = objective.TextGen();
	}
}
