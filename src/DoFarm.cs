/*
 * Two zone-painting actions: DoFarm turns a selection into a farm zone and DoGrove into a grove
 * zone, each creating a new zone or growing an existing one through the zone manager. While
 * active, each tints tiles on the optional buildable overlay to show where a zone may go: fertile,
 * player-owned tiles that allow a zone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenject;

public class DoFarm : AbstractDo {
  [Inject] private ZoneManager zoneManager;
  
  public override string IconName () {
    return "Farm";
  }

  public override string ButtonID ()  {
    return "Farm";
  }

  public override Texture2D CursorIcon() {
    return cursorRepo.zone;
  }

  public override void OnSelect (GameObject go, IEnumerable<Tile> tiles) {
    soundEvent.Fire("PlaceZone", null);
    zoneManager.CreateOrExpandZone<FarmZoneCC>(tiles);
  }
  
  public override void Activate () {
    if (buildableOverlay == null) return;
    buildableOverlay.Activate(t =>
      t.type.Fertile &&
      t.faction == Faction.Player &&
      t.CanPlaceZone()
    );
  }

  public override void Deactivate () {
    if (buildableOverlay == null) return ;
    buildableOverlay.Deactivate();
  }
  
}

public class DoGrove : DoFarm {
  [Inject] private ZoneManager zoneManager;
  [Inject] private InputUtil inputUtil;
  
  public override string IconName () {
    return "tree";
  }

  public override string ButtonID ()  {
    return "Grove";
  }

  public override Texture2D CursorIcon() {
    return cursorRepo.zone;
  }

  public override void OnSelect (GameObject go, IEnumerable<Tile> tiles) {

    // With Control held, the selection only logs the first tile's state and creates no zone.
    if (inputUtil.control()) {
      //DEBUG
      var t = tiles.FirstOrDefault();
      if (t != null) {
        Debug.Log(t);
        Debug.Log("tile.zone = " + t.zone);
        Debug.Log("tile.Available() = " + t.Available());
        Debug.Log("tile.ReservedBy() = " + t.ReservedBy());
        Debug.Log("stuffOnTile = " + t.stuffOnTile.Select(s => s?.ToString() ?? "NULL").Cat());
        Debug.Log("itemsOnTile = " + t.itemsOnTile.Select(s => s?.ToString() ?? "NULL").Cat());
      }

    } else {
      soundEvent.Fire("PlaceZone", null);
      zoneManager.CreateOrExpandZone<GroveZoneCC>(tiles);
    }
  }

  /// <summary>
  /// Valid tiles with both coordinates even get Buildable and other valid tiles get WarnBuildable;
  /// for example, (4,2) is Buildable, while (4,3) and (3,3) are WarnBuildable. Invalid tiles get
  /// UnBuildable.
  /// </summary>
  public Color TileToColor (Tile t) {
    if (t.type.Fertile &&
        t.faction == Faction.Player &&
        t.CanPlaceZone()) {
      if (t.x % 2 == 0 && t.y % 2 == 0) {
        return buildableOverlay.Buildable;
      }
      return buildableOverlay.WarnBuildable;
    } else {
      return buildableOverlay.UnBuildable;
    }
  }

  public override void Activate () {
    if (buildableOverlay == null) return;
    ((AbstractOverlay)buildableOverlay).Activate(TileToColor);
  }

  public override void Deactivate () {
    if (buildableOverlay == null) return ;
    buildableOverlay.Deactivate();
  }
  
}
