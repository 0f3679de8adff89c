/*
 * Marks mineable objects on player-owned selected tiles for mining, and shows markers for every
 * mineable object inside a dragged rectangle.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using System.Linq;
using UniRx;

public class DoMine : AbstractDo {

  [Inject] private TagRepo tagRepo;

  public override Texture2D CursorIcon() {
    return cursorRepo.mine;
  }

  public override string IconName () {
    return "Mine";
  }

  public override string ButtonID ()  {
    return "Mine";
  }
  
  public override void OnSelect (GameObject _go, IEnumerable<Tile> tiles) {

    // this just collects tiles that are within this faction's territory
    var tilesInTerritory = tiles.Where(t => t.faction == Faction.Player);

    soundEvent.Fire("PlaceZone", null);

    //mark every mineable object in tilesInTerritory for mining.
    foreach (var go in tagRepo.AllObjects.Where(ExtGameObject.CanBeMined).Where(go => tilesInTerritory.Contains(tileManager.Get(go)))) {
      // Objects that already have a mining job are skipped, so selecting the same area again adds
      // no second job.
      if (go.GetComponent<MiningJobCC>() == null) {
        // The job is set up from the object type's mining data right after it is added.
        go.AddComponentInject<MiningJobCC>().Init(go.GetObjectType().mineableInfo);
      }
    }
  }

  public override IEnumerable<GameObject> CreateMarkersFor(Rect rect) {
    return tagRepo.AllObjects.Where(ExtGameObject.CanBeMined).Where(x => x.In(rect));
  }
}
