/*
 * Counting objectives finish once a live count reaches the configured target. Each subclass
 * supplies Current(), which recounts game state from injected collections, repositories or player
 * actors, and an ObserveEvents stream that tells the owning updater when to recount. Done() and
 * both text generators call Current(), so the shown progress and the completion check come from
 * the same count. Most subclasses resolve info.ObjectType or info.TaskGroup through the base
 * repositories on every count instead of caching the result.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;
using UniRx;

public abstract class CountingObjective : Objective {
	public abstract int Current();

	/// <summary>
	/// With Target 3, counts 0 to 2 keep the objective open and 3 or more finish it; a Target of
	/// zero or below is met from the start.
	/// </summary>
	public override bool Done() {
		return Current() >= info.Target;
	}

	/// <summary>
	/// Format arguments follow a fixed order: object type name, current count, target, task group
	/// name; the null-conditionals pass null when no matching type or group is found.
	/// </summary>
	public override string TextGen() {
		return localization.Get("Objective." + info.type, objectTypeRepo.Get(info.ObjectType)?.localizedName, Current(), info.Target, taskGroupRepo.Get(info.TaskGroup)?.LocalizedName);
	}
	/// <summary>
	/// Uses the same argument order as TextGen under the ".Desc" key.
	/// </summary>
	public override string DescGen() {
		return localization.Get("Objective." + info.type + ".Desc", objectTypeRepo.Get(info.ObjectType)?.localizedName, Current(), info.Target, taskGroupRepo.Get(info.TaskGroup)?.LocalizedName);
	}
}

public class ObjLoad : CountingObjective {
	[Inject]
	Signal.ItemLoadedOntoShip itemLoaded;

	public override IObservable<Unit> ObserveEvents() {
		return itemLoaded.AsObservable;
	}

	/// <summary>
	/// Reads the content of the cargo hold entry for the objective's type; with no ship instance
	/// the count is 0.
	/// </summary>
	public override int Current() {
		return ShipCC.instance?.cargoHold.Get(objectTypeRepo.Get(info.ObjectType)).content ?? 0;
	}
}
public class ObjFarmZone : CountingObjective {
	[Inject]
	ReactiveCollection<FarmZoneCC> farmZones;

	public override IObservable<Unit> ObserveEvents() {
		return farmZones.ObserveAdd().AsUnitObservable();
	}

	/// <summary>
	/// Counts every farm zone regardless of crop; added zones trigger a recount, removed ones do
	/// not.
	/// </summary>
	public override int Current() {
		return farmZones.Count();
	}
}
public class ObjFarmZoneCrop : CountingObjective {
	[Inject]
	ReactiveCollection<FarmZoneCC> farmZones;
	[Inject]
	Signal.FarmCropChanged cropChanged;

	public override IObservable<Unit> ObserveEvents() {
		return cropChanged.AsObservable;
	}

	/// <summary>
	/// Counts zones planted with the objective's type; recounts follow crop change signals, not
	/// zone additions.
	/// </summary>
	public override int Current() {
		return farmZones.Where((fz) => fz.planttype == objectTypeRepo.Get(info.ObjectType)).Count();
	}
	/// <summary>
	/// Puts the object type's own description on a line before the counter description.
	/// </summary>
	public override string DescGen() {
		return objectTypeRepo.Get(info.ObjectType).localizedDesc + "\n" + base.DescGen();
	}
}

public class ObjMiningJob : CountingObjective {
	[Inject]
	ReactiveCollection<MiningJobCC> miningJobs;

	public override IObservable<Unit> ObserveEvents() {
		return miningJobs.ObserveAdd().AsUnitObservable();
	}

	/// <summary>
	/// Counts mining jobs whose tile has no zone, including jobs whose tile lookup returns null.
	/// </summary>
	public override int Current() {
		return miningJobs.Where((mj) => tileManager.Get(mj)?.zone == null).Count();
	}
}

public class ObjSettlerTaskGroup : CountingObjective {
	[Inject]
	Signal.TaskPriorityChanged taskPriorityChanged;

	public override IObservable<Unit> ObserveEvents() {
		return taskPriorityChanged.AsObservable;
	}

	public override int Current() {
		// Counts player actors that give the resolved task group a priority of 1 or more; the
		// priority table is indexed directly with that group.
		return Faction.Player.All.Where((ac) => ac.workSystem.taskgrouppriority[taskGroupRepo.Get(info.TaskGroup)] >= 1).Count();
	}
}

public class ObjSettlerWorkshop : CountingObjective {
	[Inject]
	Signal.WorkshopPriorityChanged workshopPriorityChanged;

	public override IObservable<Unit> ObserveEvents() {
		return workshopPriorityChanged.AsObservable;
	}

	public override int Current() {
		// Counts player actors whose workshop priority is 1 or more.
		return Faction.Player.All.Where((ac) => GetPriority(ac) >=1).Count();
	}

	int GetPriority(ActorCC ac) {
		// Indexes by the raw ObjectType string, not by the type resolved through objectTypeRepo.
		return ac.workSystem.workshoppriority[info.ObjectType];
	}
}

public class ObjConstruct : CountingObjective {
	[Inject]
	ReactiveCollection<ClaimCC> claimControllers;
	[Inject]
	ReactiveCollection<HouseCC> houseCollection;
	[Inject]
	ReactiveCollection<ManualWorkshopCC> manualWorkshops;
	[Inject]
	ReactiveCollection<WallCC> wallCollection;

	public override IObservable<Unit> ObserveEvents() {
		// An addition to any of the four collections triggers a recount; removals do not.
		return claimControllers.ObserveAdd().AsUnitObservable()
			.Merge(houseCollection.ObserveAdd().AsUnitObservable())
			.Merge(manualWorkshops.ObserveAdd().AsUnitObservable())
			.Merge(wallCollection.ObserveAdd().AsUnitObservable());
	}

	public override int Current() {
		// Adds up the matches from all four collections, so any of these structure kinds counts
		// toward the one target when its meta type equals the objective's type.
		return manualWorkshops.Where((ac) => ac?.Meta()?.type == objectTypeRepo.Get(info.ObjectType)).Count() +
			houseCollection.Where((ac) => ac?.Meta()?.type == objectTypeRepo.Get(info.ObjectType)).Count() +
			claimControllers.Where((ac) => ac?.Meta()?.type == objectTypeRepo.Get(info.ObjectType)).Count() +
			wallCollection.Where((ac) => ac?.Meta()?.type == objectTypeRepo.Get(info.ObjectType)).Count()
			;
	}

	public override string DescGen() {
		return objectTypeRepo.Get(info.ObjectType).localizedDesc + "\n" + base.DescGen();
	}
}

public class ObjProductionTask : CountingObjective {
	[Inject]
	ReactiveCollection<ManualWorkshopCC> manualWorkshops;
	[Inject]
	Signal.WorkshopRecipieChanged recipieChanged;

	public override IObservable<Unit> ObserveEvents() {
		return recipieChanged.AsObservable;
	}

	public override int Current() {
		// Counts workshops with at least one job whose output is the objective's type; a workshop
		// with several such jobs still counts once.
		return manualWorkshops.Where((ws) => ws.jobs.Any(j => j.output == objectTypeRepo.Get(info.ObjectType))).Count();
	}

	public override string DescGen() {
		return objectTypeRepo.Get(info.ObjectType).localizedDesc + "\n" + base.DescGen();
	}
}

public class ObjSettlersEquipTool : CountingObjective {
	[Inject]
	Signal.ToolChanged toolChanged;

	public override IObservable<Unit> ObserveEvents() {
		return toolChanged.AsObservable;
	}

	public override int Current() {
		// Counts player actors holding any tool or weapon, whatever its type.
		return Faction.Player.All.Where((ac) => ac.workSystem.equippedToolOrWeapon != null).Count();
	}
}

public class ObjCreateStockpile : CountingObjective {
	[Inject]
	ReactiveCollection<StockpileZoneCC> stockpileZones;
	[Inject]
	Signal.ZoneTilesChanged tilesChanged;

	public override IObservable<Unit> ObserveEvents() {
		// Both zone additions and tile changes trigger a recount, although the count itself is
		// only the number of zones.
		return stockpileZones.ObserveAdd().AsUnitObservable().Merge(tilesChanged.AsObservable);
	}

	public override int Current() {
		return stockpileZones.Count();
	}
}

public class ObjHave : CountingObjective {
	[Inject]
	TagRepo tagRepo;

	public override IObservable<Unit> ObserveEvents() {
		// Only additions of items of the objective's type trigger a recount.
		return tagRepo.Items.ObserveAdd().Where(o => o.Value.GetObjectType() == objectTypeRepo.Get(info.ObjectType)).AsUnitObservable();
	}

	public override int Current() {
		return tagRepo.Items.Where(o => o.GetObjectType() == objectTypeRepo.Get(info.ObjectType)).Count();
	}
}

public class ObjLinkStockpile : CountingObjective {
	[Inject]
	ReactiveCollection<ManualWorkshopCC> manualWorkshops;
	[Inject]
	Signal.WorkshopOutputLinkChanged linkChanged;
	public override IObservable<Unit> ObserveEvents() {
		return linkChanged.AsObservable;
	}

	public override int Current() {
		// Counts workshops of the objective's type that have at least one linked output stockpile.
		return manualWorkshops.Where((wc) => wc.gameObject.GetObjectType() == objectTypeRepo.Get(info.ObjectType)).Where((wc) => wc.outputStockpiles.Count>0).Count();
	}
}

public class ObjLinkFarmToStockpile : CountingObjective {
	[Inject]
	ReactiveCollection<FarmZoneCC> farmZones;
	[Inject]
	Signal.FarmOutputLinkChanged linkChanged;

	public override IObservable<Unit> ObserveEvents() {
		return linkChanged.AsObservable;
	}

	public override int Current() {
		// Counts farm zones that have at least one non-null output stockpile link, whatever their
		// crop.
		return farmZones.Where(fc => fc.outputStockpiles.NotNull().Count() > 0).Count();
	}
}
