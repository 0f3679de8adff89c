/*
 * Marks loose items for hauling: selecting tiles adds a loading job to each available item that
 * lies on a player-owned selected tile and is not being carried.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using System.Linq;
using UniRx;

public class DoLoad : AbstractDo {

  [Inject] private TagRepo tagRepo;
  [Inject] private ReactiveCollection<ManualWorkshopCC> manualWorkshops;
  [Inject] private ReactiveCollection<CarryCC> carryCC;
  
  public override Texture2D CursorIcon() {
    return cursorRepo.load;
  }
  public override string IconName () {
    return "Load";
  }

  public override string ButtonID ()  {
    return "Load";
  }

  private bool NotBeingCarried(GameObject go) {
    // True when no carry component holds this object.
    return carryCC.None(cc => cc.carrying == go);
  }
  
  public override void OnSelect (GameObject _go, IEnumerable<Tile> tiles) {
    // this just collects tiles that are within this faction's territory
    var tilesInTerritory = tiles.Where(t => t.faction == Faction.Player);

    soundEvent.Fire("PlaceZone", null);

    //placeholder loading code: force every item in tilesInTerritory to be hauled.
    foreach (var go in tagRepo.Items.NotNull().AvailableElements().Where(go => tilesInTerritory.Contains(tileManager.Get(go))).Where(NotBeingCarried)) {
      go.AddSingleComponent<LoadingJobCC>();
    }
  }

  public override IEnumerable<GameObject> CreateMarkersFor(Rect rect) {
    // Markers come from the rectangle alone, without the territory and availability checks that
    // OnSelect applies.
    return tagRepo.Items.Where(x => x.In(rect)).Where(NotBeingCarried);
  }
}
