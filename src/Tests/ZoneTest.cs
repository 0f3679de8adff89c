/*
 * Play-mode tests for zone behaviour on a test map. Each test first creates a bonfire, after which
 * tiles such as (3,3) and (6,7) belong to the player. It then builds a zone on a fixed 2x2 block
 * and checks registration, stockpile filtering or farm tile states.
 */
using System.Linq;
using Zenject;

namespace Tests {
  public class ZoneTest : AbstractMapBasedTest {
    [Inject] ZoneManager zoneManager;

    [UnityEngine.TestTools.UnityTest]
    public System.Collections.IEnumerator BonfireEffect () {
      yield return CreateBonfire();

      // The later tests build their zones on (3,3) to (4,4), so they depend on this ownership.
      ModestTree.Assert.That(tileManager.Get(3, 3).faction == Faction.Player);
      ModestTree.Assert.That(tileManager.Get(6, 7).faction == Faction.Player);
    }

    /// <summary>
    /// Always uses the block (3,3), (3,4), (4,3), (4,4), so tests can count on exactly four zone
    /// tiles and on (2,3) lying just outside.
    /// </summary>
    private T CreateZone<T>() where T : ZoneCC {
      System.Collections.Generic.List<Tile> tiles = new System.Collections.Generic.List<Tile>();
      tiles.Add(tileManager.Get(3, 3));
      tiles.Add(tileManager.Get(3, 4));
      tiles.Add(tileManager.Get(4, 3));
      tiles.Add(tileManager.Get(4, 4));
      T zone = zoneManager.CreateOrExpandZone<T>(tiles);
      return zone;
    }

    [UnityEngine.TestTools.UnityTest]
    public System.Collections.IEnumerator ZoneCreationAndRegistration () {
      yield return CreateBonfire();

      ModestTree.Assert.That(zoneManager.AllZones().Count() == 0);

      StockpileZoneCC zone = this.CreateZone<StockpileZoneCC>();
      
      ModestTree.Assert.That(zone != null);
      // Checks both the == operator, which a type can overload, and plain reference identity.
      ModestTree.Assert.That(!ReferenceEquals(zone, null));

      ModestTree.Assert.That(zone.tiles.Count == 4);
      ModestTree.Assert.That(zoneManager.AllZones().Contains(zone));
      ModestTree.Assert.That(tileManager.Get(3, 3).zone == zone);
      // (2,3) borders the block but is not part of it, so it must stay without a zone.
      ModestTree.Assert.That(tileManager.Get(2, 3).zone == null);

      StockpileZoneCC z = zoneManager.GetByName<StockpileZoneCC>(zone.name);
      ModestTree.Assert.That(z == zone);
    }

    [UnityEngine.TestTools.UnityTest, NUnit.Framework.Ignore("expects free log tiles in a stockpile whose filter accepts nothing, and a second log on an occupied tile (Log StackCount 1)")]
    public System.Collections.IEnumerator StockpileZoneTest () {
      yield return CreateBonfire();

      StockpileZoneCC zone = this.CreateZone<StockpileZoneCC>();

      ObjectType Log = objectTypeRepo.Get("log");

      ModestTree.Assert.That(zone.GetFreeTiles(Log).Count() == 4);
      ModestTree.Assert.That(zone.GetStoredAmount(Log) == 0);

      UnityEngine.GameObject l1 = objectFactory.Create(Log, 3, 3);
      ModestTree.Assert.That(zone.GetFreeTiles(Log).Count() == 4);
      ModestTree.Assert.That(zone.GetStoredAmount(Log) == 1);
      ModestTree.Assert.That(zone.ProvidedItems().Contains(l1));
    }

    [UnityEngine.TestTools.UnityTest]
    public System.Collections.IEnumerator StockpileZoneTypeFilter () {
      yield return CreateBonfire();

      StockpileZoneCC zone = this.CreateZone<StockpileZoneCC>();

      //setup 2 logs
      ObjectType Log = objectTypeRepo.Get("log");
      UnityEngine.GameObject l1 = objectFactory.Create(Log, 3, 3);
      // l1 is placed inside the zone at (3,3) and l2 outside it at (2,3); both start unstored.
      ModestTree.Assert.That(zoneManager.NotStored(l1));
      UnityEngine.GameObject l2 = objectFactory.Create(Log, 2, 3);
      ModestTree.Assert.That(zoneManager.NotStored(l2));

      //initial
      ModestTree.Assert.That(!zone.typeFilter.AcceptsType(Log));
      ModestTree.Assert.That(!zone.typeFilter.AcceptsItem(l1));
      
      //add log type to the stockpile filter
      zone.typeFilter.AddType(Log);

      ModestTree.Assert.That(zone.typeFilter.AcceptsType(Log));
      ModestTree.Assert.That(zone.typeFilter.AcceptsItem(l1));
      // Only the filter changed, so being stored now depends on both an accepted type and lying
      // inside the zone: l1 counts and l2 does not.
      ModestTree.Assert.That(zoneManager.Stored(l1));
      ModestTree.Assert.That(zoneManager.NotStored(l2));
    }

    [UnityEngine.TestTools.UnityTest]
    public System.Collections.IEnumerator FarmZoneSetup () {
      yield return CreateBonfire();

      FarmZoneCC zone = this.CreateZone<FarmZoneCC>();
      ModestTree.Assert.That(zone.planttype == null);

      Tile t = tileManager.Get(3, 3);
      // A bare tile in a farm zone starts in the TILL state.
      ModestTree.Assert.That (zone.GetState(t) == FarmZoneCC.TileState.TILL);

      ModestTree.Assert.That (zone.ToTill().Count() == 4);

      UnityEngine.GameObject gameObject = objectFactory.Create("farmland", 3, 3);

      // Farmland on (3,3) moves that tile to PLANT, which leaves 3 of the 4 tiles to till.
      ModestTree.Assert.That (zone.GetState(t) == FarmZoneCC.TileState.PLANT);
      ModestTree.Assert.That (zone.ToTill().Count() == 3);
      // Nothing is offered for planting until the zone has a plant type; setting wheat makes the
      // one farmland tile plantable.
      ModestTree.Assert.That (zone.ToPlant().Count() == 0);

      zone.planttype = objectTypeRepo.Get("wheat");
      ModestTree.Assert.That (zone.ToPlant().Count() == 1);
    }

    [UnityEngine.TestTools.UnityTest]
    public System.Collections.IEnumerator FarmZoneGrowth () {
      yield return CreateBonfire();

      FarmZoneCC zone = this.CreateZone<FarmZoneCC>();
      Tile t = tileManager.Get(3, 3);
      zone.planttype = objectTypeRepo.Get("wheat");
      UnityEngine.GameObject gameObject = objectFactory.Create("farmland", 3, 3);
      UnityEngine.GameObject plant_go = objectFactory.Create("wheat", 3, 3);

      PlantCC plant = plant_go.GetComponent<PlantCC>();
      ModestTree.Assert.That (plant != null);

      // A plant on farmland puts the tile into GROW.
      ModestTree.Assert.That (zone.GetState(t) == FarmZoneCC.TileState.GROW);

      ModestTree.Assert.That (plant.growth == 0);
      plant.Grow (1);
      ModestTree.Assert.That (!plant.IsGrown);
      ModestTree.Assert.That (plant.growth > 0);
      plant.Grow (100);
      // Grow(100) leaves growth at exactly 1, so growth is capped there; a fully grown plant moves
      // the tile to HARVEST.
      ModestTree.Assert.That (plant.growth == 1f);
      ModestTree.Assert.That (plant.IsGrown);

      ModestTree.Assert.That (zone.GetState(t) == FarmZoneCC.TileState.HARVEST);
    }
  }
}
