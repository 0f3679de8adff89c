/*
 * Base for all objectives: it holds the configured info and the injected services. Update sets the
 * reactive done flag to true the first time Done() holds, and nothing resets it, so a later false
 * never clears it. By default, events tick every second and the text uses only the type key.
 */
using System;
using Zenject;
using UniRx;
using UnityEngine;

public abstract class Objective {
	public ObjectiveInfo info;
	[Inject]
	protected Localization localization;
	[Inject]
	protected ObjectTypeRepo objectTypeRepo;
	[Inject]
	protected TaskGroupRepo taskGroupRepo;
	[Inject]
	protected TileManager tileManager;

	public abstract bool Done();

	public BoolReactiveProperty done = new BoolReactiveProperty();

	public virtual IObservable<Unit> ObserveEvents() {
		// Subclasses without their own event stream are rechecked on this one-second interval.
		return Observable.Interval(TimeSpan.FromSeconds(1)).AsUnitObservable();
	}

	public virtual string TextGen() {
		return localization.Get("Objective." + info.type);
	}

	public virtual string DescGen() {
		return localization.Get("Objective." + info.type + ".Desc");
	}
	public void Update() {
		if (!this.done.Value && Done()) {
			this.done.Value = true;
		}
	}
}
