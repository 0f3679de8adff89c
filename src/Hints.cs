/*
 * Defines the tutorial hints that HintSystem checks. Each hint supplies a condition, a
 * localization key and an earliest time in seconds, which defaults to 15. The camera hints apply
 * while the player has not scrolled or zoomed. The farm hint applies while there are no farm
 * zones, and the food hint while there is no food.
 */
using UnityEngine;
using Zenject;
using System.Linq;
using UniRx;

/// <summary>
/// Base class for a hint. Condition decides whether the hint applies now, LocString is the
/// localization key, and Place is the tile the message points at.
/// </summary>
abstract class AbstractHint
{
    [Inject] TileManager tileManager;
    public abstract bool Condition();
    public abstract string LocString();

    public virtual int Earliest() { return 15; }
    public virtual GameObject PlaceObject() { return null; }
    /// <summary>
    /// Maps PlaceObject to its tile through TileManager. With the default null PlaceObject the
    /// message has no place, and none of these subclasses overrides it.
    /// </summary>
    public virtual Tile Place() {
        return PlaceObject() == null ? null : tileManager.Get(PlaceObject()); 
    }
}

class HintCamera: AbstractHint {
    [Inject] CameraTarget cameraTarget;
    public override bool Condition() {
        // All four scroll flags must be false, so scrolling in any single direction is enough to
        // suppress this hint.
        return !cameraTarget.scrolledDown.Value
        && !cameraTarget.scrolledUp.Value
        && !cameraTarget.scrolledLeft.Value
        && !cameraTarget.scrolledRight.Value;
    }

    public override int Earliest() { return 60; }
    public override string LocString() { return "Hint.Camera"; }
}

class HintCameraZoom: AbstractHint {
    [Inject] CameraController cameraController;
    public override bool Condition() {
        // Either zooming in or zooming out suppresses the hint.
        return !cameraController.zoomedIn.Value && !cameraController.zoomedOut.Value;
    }
    
    public override int Earliest() { return 60; }
    public override string LocString() { return "Hint.CameraZoom"; }
}

class HintFarm: AbstractHint {

    [Inject] ReactiveCollection<FarmZoneCC> farms;

    public override bool Condition() { return farms.Count() == 0; }
    public override string LocString() { return "Hint.Farms"; }
    public override int Earliest() { return 360; }
}

class HintFood: AbstractHint {

    [Inject] TagRepo tagRepo;
    public override bool Condition() { return tagRepo.Food.Count() == 0; }
    public override string LocString() { return "Hint.Food"; }
    public override int Earliest() { return 420; }

}
