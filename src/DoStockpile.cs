/*
 * Creates or extends a stockpile zone over the selected tiles. While active, it highlights on the
 * optional overlay the tiles that StockpileZoneCC._TileValid accepts.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;

public class DoStockpile : AbstractDo {
  [Inject] private ZoneManager zoneManager;

  public override Texture2D CursorIcon() {
    return cursorRepo.zone;
  }

  public override string IconName () {
    return "Stockpile";
  }

  public override string ButtonID ()  {
    return "Stockpile";
  }
  
  public override void OnSelect (GameObject go, IEnumerable<Tile> tiles) {
    soundEvent.Fire("PlaceZone", null);
    zoneManager.CreateOrExpandZone<StockpileZoneCC>(tiles);
  }
  
  public override void Activate () {
    if (buildableOverlay == null) return;
    buildableOverlay.Activate(StockpileZoneCC._TileValid);
  }

  public override void Deactivate () {
    if (buildableOverlay == null) return ;
    buildableOverlay.Deactivate();
  }
}
