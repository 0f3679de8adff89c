/*
 * Turns a right click into a command for the current selection. ProcessRightClick cancels any
 * pending input action, then tries workshop, zone, zeppelin station, overhead conveyor and actor
 * handlers in that order; the first to return true ends the chain. Most handlers toggle a link in
 * a collection on the selected or clicked object, then fire ArrowUpdateRequest so ArrowManager
 * redraws. Workshop and farm output changes also fire their own change signals and propagate
 * production.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind]
public class ClickProcessor {
    [Inject]
    private ArrowManager arrowManager;

    [Inject]
    private InputManager inputManager;

    [Inject]
    private ObjectFactory objectFactory;

    [Inject]
    private ObjectTypeRepo objectTypeRepo;

    [Inject]
    private SelectionController selectionController;

    [Inject]
    private TaskGroupRepo taskGroupRepo;

    [Inject]
    private Zenject.DiContainer diContainer;

    [Inject]
    private Signal.SoundEvent soundEvent;

    [Inject]
    private Signal.ArrowUpdateRequest arrowUpdateRequest;

    [Inject]
    private Signal.WorkshopOutputLinkChanged workshopOutputLinkChanged;

    [Inject]
    private Signal.FarmOutputLinkChanged farmOutputLinkChanged;

    public bool ProcessRightClick(GameObject hoverobject, Tile hovertile) {
        // Runs before the selection check, so a right click cancels the current action even when
        // nothing is selected.
        inputManager.Cancel(false);
        // Actor commands further down are also behind this check, so selected actors receive
        // orders only while SelectedObject is set.
        if(selectionController.SelectedObject == null) {
            return false;
        }

        return ProcessWorkshops(hoverobject, hovertile) ||
               ProcessZones(hoverobject, hovertile) ||
               ProcessZeppelinStations(hoverobject, hovertile) ||
               ProcessOverheadConveyorStations(hoverobject, hovertile) ||
               ProcessCommandActors(hoverobject, hovertile);
    }

    /// <summary>
    /// Clicking an actor toggles it as a worker; clicking a stockpile tile toggles an output link.
    /// The method returns true whenever the selection has a ManualWorkshopCC, even if the click
    /// matched neither case, so the later handlers never run for workshops.
    /// </summary>
    private bool ProcessWorkshops(GameObject hoverobject, Tile hovertile) {
        ManualWorkshopCC idc = selectionController.SelectedObject.GetComponent<ManualWorkshopCC>();
        if(idc) {
            if(hoverobject != null && hoverobject.HasComponent<ActorCC>()) {
                idc.ToggleWorker(hoverobject.GetComponent<ActorCC>());
            } else if(
                hovertile != null && 
                hovertile.zone != null && 
                hovertile.zone is StockpileZoneCC
            ) {
                idc.outputStockpiles.Toggle((StockpileZoneCC)hovertile.zone);
                workshopOutputLinkChanged.Fire();
                // Runs after the output link changes, so production is spread over the updated set
                // of target stockpiles.
                idc.PropagateProductionToTargets();
                arrowUpdateRequest.Fire();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// A hovered object takes priority over the tile. The tile is checked only when no object is
    /// hovered, so hovering a conveyor that is not a station returns false without looking at the
    /// tile.
    /// </summary>
    private bool ProcessOverheadConveyorStations(GameObject hoverobject, Tile hovertile) {
        OverheadConveyorCC oc = selectionController.SelectedObject.GetComponent<OverheadConveyorCC>();
        if(oc) {
            if(hoverobject != null) {
                OverheadConveyorCC os = hoverobject.GetComponent<OverheadConveyorCC>();
                if(
                    os != null &&
                    os.type.Station
                ) {
                    oc.linkedStations.Toggle(os);
                    arrowUpdateRequest.Fire();
                    return true;
                }
            } else if(hovertile != null) {
                // The return inside the loop means only the first station found on the tile is
                // toggled.
                foreach(OverheadConveyorCC oc2 in hovertile.stuffOnTile.Select(s => s.GetComponent<OverheadConveyorCC>()).NotNull().Where(s => s.type.Station)) {
                    oc.linkedStations.Toggle(oc2);
                    arrowUpdateRequest.Fire();
                    return true;
                }
            }
        }
        return false;
    }

    private bool ProcessZeppelinStations(GameObject hoverobject, Tile hovertile) {
        ZeppelinStationCC idc = selectionController.SelectedObject.GetComponent<ZeppelinStationCC>();

        // Clicking the selected station itself does not link it; the method falls through to the
        // stockpile tile check instead.
        if(idc) {
            if(
                hoverobject != null && 
                hoverobject.HasComponent<ZeppelinStationCC>()
            ) {
                ZeppelinStationCC z = hoverobject.GetComponent<ZeppelinStationCC>();
                if(z != idc) {
                    idc.targetStations.Toggle(z);
                    arrowUpdateRequest.Fire();
                    return true;
                }
            }
            if(
                hovertile != null && 
                hovertile.zone != null && 
                hovertile.zone is StockpileZoneCC
            ) {
                idc.targetStockpiles.Toggle((StockpileZoneCC)hovertile.zone);
                arrowUpdateRequest.Fire();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Toggling a worker does not return, so the link checks below still run. If none of them
    /// matches, false lets later handlers, including actor commands, run as well.
    /// </summary>
    private bool ProcessZones(GameObject hoverobject, Tile hovertile) {
        ZoneCC idc = selectionController.SelectedObject.GetComponent<ZoneCC>();

        if(idc) {
            if(hoverobject != null && hoverobject.HasComponent<ActorCC>()) {
                idc.ToggleWorker(hoverobject.GetComponent<ActorCC>());
            }

            ZoneCC sp = selectionController.SelectedObject.GetComponent<ZoneCC>();
            if(sp) {
                // From the stockpile side, a clicked workshop gets this stockpile toggled in its
                // input list. Selecting the workshop and clicking the stockpile toggles an output
                // link instead.
                if(
                    hoverobject != null &&
                    hoverobject.HasComponent<ManualWorkshopCC>() &&
                    sp is StockpileZoneCC
                ) {
                    hoverobject.GetComponent<ManualWorkshopCC>().inputStockpiles.Toggle((StockpileZoneCC)sp);
                    arrowUpdateRequest.Fire();
                    return true;
                }
                if(
                    hoverobject != null &&
                    hoverobject.HasComponent<ZeppelinStationCC>() &&
                    sp is StockpileZoneCC
                ) {
                    ZeppelinStationCC z = hoverobject.GetComponent<ZeppelinStationCC>();
                    ((StockpileZoneCC)sp).outputZeppelinStations.Toggle(z);
                    Debug.Log("((StockpileZoneCC)sp).outputZeppelinStations.Count() = " + ((StockpileZoneCC)sp).outputZeppelinStations.Count());
                    arrowUpdateRequest.Fire();
                    return true;
                }
                // Links the selected zone to a different stockpile zone; clicking a tile of the
                // selected zone itself is excluded by the sp != hovertile.zone check.
                if(
                    hovertile != null && 
                    hovertile.zone != null &&
                    sp != hovertile.zone &&
                    hovertile.zone is StockpileZoneCC
                ) {
                    sp.outputStockpiles.Toggle((StockpileZoneCC)hovertile.zone);
                    // Only farm zones fire the farm link signal and push production to their new
                    // targets.
                    if(idc is FarmZoneCC) {
                        farmOutputLinkChanged.Fire();
                        ((FarmZoneCC)idc).PropagateProductionToTargets();
                    }
                    arrowUpdateRequest.Fire();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The move order is issued first and its result is ignored. The return value comes only from
    /// the assignments, tried in the order workshop, farm, mining.
    /// </summary>
    private bool ProcessCommandActors(GameObject hoverobject, Tile hovertile) {
        if(this.selectionController.SelectedActors.Count == 0) {
            return false;
        }
        
        WorkerDirectMoveCommand(hovertile);

        return
            AssignWorkshopToWorker(hoverobject) ||
            AssignFarmToWorker(hovertile) ||
            AssignMiningToWorker(hoverobject);
    }

    /// <summary>
    /// Only player-faction actors are moved, and each gets a confirm sound plus a ClickConfirm
    /// object on the tile. Returns true for any non-null tile, even when no player actor is
    /// selected.
    /// </summary>
    private bool WorkerDirectMoveCommand(Tile hovertile) {
        if(hovertile != null) {
            foreach(ActorCC ac in selectionController.SelectedActors.NotNull().Where(a => a.faction.isPlayer)) {
                ac.ManualGotoCommand(hovertile);
                soundEvent.Fire("ClickConfirm", ac.gameObject);
                objectFactory.Create(objectTypeRepo.Get("ClickConfirm"), hovertile);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike the other assignments, this one has no faction filter. It raises the Mining priority
    /// from 0 to 1 only where an entry already exists and is 0; missing or non-zero entries are
    /// left alone.
    /// </summary>
    private bool AssignMiningToWorker(GameObject hoverobject) {
        if(hoverobject != null && hoverobject.CanBeMined()) {
            foreach(ActorCC ac in selectionController.SelectedActors.NotNull()) {
                if(taskGroupRepo == null) {
                    throw new System.NullReferenceException("taskGroupRepo");
                }
                TaskGroupInfo mining = taskGroupRepo.Get("Mining");
                if(mining == null) {
                    throw new System.NullReferenceException("mining");
                }
                if(ac.workSystem == null) {
                    throw new System.NullReferenceException("ac.workSystem");
                }
                if(ac.workSystem.taskgrouppriority == null) { 
                    throw new System.NullReferenceException("ac.workSystem.taskgrouppriority");
                }
                if(
                    ac.workSystem.taskgrouppriority.ContainsKey(mining) &&
                    ac.workSystem.taskgrouppriority[mining] == 0
                ) {
                    ac.workSystem.taskgrouppriority.AddReplace(mining, 1);
                }
            }
            return true;
        }
        return false;
    }

    private bool AssignFarmToWorker(Tile hovertile) {
        if(hovertile != null && hovertile.zone != null) {
            // The return inside the loop means only the first selected player actor is toggled.
            // With no player actors, the method returns false.
            foreach(ActorCC ac in selectionController.SelectedActors.NotNull().Where(a => a.faction.isPlayer)) {
                hovertile.zone.ToggleWorker(ac);
                return true;
            }
        }
        return false;
    }

    private bool AssignWorkshopToWorker(GameObject hoverobject) {
        if(hoverobject != null) {
            AbstractWorkshopCC idc = hoverobject.GetComponent<AbstractWorkshopCC>();
            if(idc) {
                // Every selected player actor is toggled. The method returns true even when none
                // qualify, which stops the farm and mining checks.
                foreach(ActorCC ac in selectionController.SelectedActors.NotNull().Where(a => a.faction.isPlayer)) {
                    idc.ToggleWorker(ac);
                }
                return true;
            }
        }
        return false;
    }
}
