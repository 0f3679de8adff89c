/*
 * Objectives that check a condition directly instead of counting toward a target: ship unloading,
 * recruitment state, and static flags for debug tools, map reveal and help use. Those without
 * their own ObserveEvents are rechecked on the base one-second interval.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;
using UniRx;

public class ObjUnloadAll : Objective {
	[Inject]
	Signal.ItemUnLoadedFromShip itemUnLoaded;

	public override IObservable<Unit> ObserveEvents() {
		return itemUnLoaded.AsObservable;
	}

	/// <summary>
	/// Done when the hold is empty, or when there is no ship.
	/// </summary>
	public override bool Done() {
		return loaded() == 0;
	}

	int loaded() {
		return ShipCC.instance?.cargoHold.GetTotalLoad() ?? 0;
	}

	public override string TextGen() {
		// Shows the remaining load as the only format argument.
		return localization.Get("Objective.UnloadAll", loaded());
	}
}

public class ObjRecruit : Objective {
	[Inject]
	ReactiveCollection<RecruitingCC> recruitingCCs;
	[Inject]
	Signal.EverySecond everySecond;

	public override IObservable<Unit> ObserveEvents() {
		return everySecond.AsObservable;
	}

	public override bool Done() {
		// Done once no non-null recruiting controllers remain.
		return recruitingCCs.NotNull().Count() == 0;
	}
}

public class ObjRecruitDemands : Objective {
	[Inject]
	ReactiveCollection<RecruitingCC> recruitingCCs;

	public override bool Done() {
		// Done when every recruiting controller meets its requirements; an empty collection counts
		// as done.
		return recruitingCCs.Where(r => !r.RequirementsMet()).Count() == 0;
	}
}

public class ObjFindRecruit : Objective {
	[Inject]
	ReactiveCollection<RecruitingCC> recruitingCCs;

	public override bool Done() {
		// Done once every recruiting controller with a game object sits on a visible tile; an
		// empty collection counts as done.
		return recruitingCCs.Where(cc => cc.gameObject != null && !tileManager.Get(cc.gameObject).visible).Count() == 0;
	}
}

public class ObjActivateDebugMode : Objective {
	[Inject]
	PlayerSettings settings;

	public override bool Done() {
		// Reads the setting live, but the base Update keeps the first true.
		return settings.Debug;
	}
}

public class ObjUseDebugRemove : Objective {
	public override bool Done() {
		return DoRemoveZone.DebugRemoveUsed;
	}
}

public class ObjUseDebugSpawn : Objective {
	public override bool Done() {
		return DebugBuildPanel.DebugBuildUsed;
	}
}

public class ObjUseRevealMap : Objective {
	public override bool Done() {
		return DebugPanelShower.MapRevealUsed;
	}
}

public class ObjShowHelpTooltip : Objective {
	public override bool Done() {
		return TooltipShower.helpTooltipUsed;
	}
}

public class ObjShowHelpScreen : Objective {
	[Inject]
	HelpWindowCC helpWindow;

	public override bool Done() {
		return helpWindow.activated;
	}
}
