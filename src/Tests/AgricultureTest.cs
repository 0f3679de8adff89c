/*
 * Tests the farm zone work cycle of tilling, planting and harvesting, carried out by the settler
 * Lef. Each test creates a bonfire, sets up the settler and navmesh, and gives Lef's Agriculture
 * task group priority 1. It then creates a FarmZoneCC on Tile33 and checks the zone's work list
 * for the step. It also checks that the matching BehavioursAgriculture method yields a non-null
 * result for Lef. Only then does it wait for Lef to be assigned a task and for the specific action
 * to finish. The Seri variants repeat Till and Plant with SerializeAndDeserialize round trips
 * before the task, during it and after it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using Assert = ModestTree.Assert;
using System;

namespace Tests
{
    public class AgricultureTest : AbstractMapBasedTest
    {
        [Inject]
        ZoneManager zoneManager;
        [Inject]
        TaskGroupRepo taskGroupRepo;
        [Inject]
        BehavioursAgriculture behavioursAgriculture;
        [Inject]
        UniRx.ReactiveCollection<ActorCC> actorCollection;
        [Inject]
        UniRx.ReactiveCollection<FarmZoneCC> farmZones;
        [UnityTest]
        public IEnumerator Till()
        {
            yield return CreateBonfire();

            yield return SetupSettlerAndNavmesh();

            // Without a priority entry for Agriculture, Lef would not take the farm's tasks.
            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Agriculture"), 1);
            FarmZoneCC farm;
            farm = zoneManager.Create<FarmZoneCC>(Tile33);
            farm.planttype = objectTypeRepo.Get("wheat");

            RunGeneralConsistencyTests();
            Assert.That(farmZones.Count() == 1);

            // The bare tile still needs tilling, so it is the only entry; FirstOrDefault with
            // Available also requires that it is not already reserved.
            Assert.That(farm.ToTill().Count() == 1);
            Assert.That(farm.ToTill().FirstOrDefault(ExtGameObject.Available) != null);
            // Calls the behaviour directly to prove a till task can be built for Lef before
            // waiting for the work system to pick one.
            Assert.That(behavioursAgriculture.Till(Lef) != null);
            yield return WaitForTaskGeneration(Lef);
            RunGeneralConsistencyTests(); // Examine task system
            // Being given the task does not till the tile; only finishing the Till action does.
            Assert.That(Tile33.IsTilled() == false);
            // Waits for a Till action to complete, with a limit of 20.
            yield return WaitForTaskCompletion<Actions.Till>(Lef, 20);
            RunGeneralConsistencyTests();
            Assert.That(Tile33.IsTilled() == true);
        }

        [UnityTest]
        public IEnumerator TillSeri()
        {
            // bonfire so tasks get done
            yield return CreateBonfire();

            // Setup settler
            yield return SetupSettlerAndNavmesh();

            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Agriculture"), 1);
            FarmZoneCC farm;
            farm = zoneManager.Create<FarmZoneCC>(Tile33);
            farm.planttype = objectTypeRepo.Get("Wheat");


            RunGeneralConsistencyTests();
            // First round trip, taken before any task exists, tests that the zone, its plant type
            // and Lef's priorities reload.
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            Assert.That(farmZones.Count() == 1);
            // The local reference is replaced with the zone held in farmZones, so later checks use
            // the zone as it exists after the reload.
            farm = farmZones[0];

            Assert.That(farm.ToTill().Count() == 1);
            Assert.That(farm.ToTill().FirstOrDefault(ExtGameObject.Available) != null);
            Assert.That(behavioursAgriculture.Till(Lef) != null);
            yield return WaitForTaskGeneration(Lef);
            // Second round trip while the till task is assigned but not finished; the task must
            // still complete afterwards.
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests(); // Examine task system
            Assert.That(Tile33.IsTilled() == false);
            yield return WaitForTaskCompletion<Actions.Till>(Lef, 20);
            // Third round trip after completion; the tilled state must persist.
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            Assert.That(Tile33.IsTilled() == true);
        }

        [UnityTest]
        public IEnumerator Plant()
        {
            yield return CreateBonfire();

            yield return SetupSettlerAndNavmesh();

            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Agriculture"), 1);
            // The bonfire makes Tile33 a player tile, which the farm work relies on.
            Assert.That(Tile33.faction == Faction.Player);
            Assert.IsEqual(farmZones.Count(), 0);
            FarmZoneCC farm;
            farm = zoneManager.Create<FarmZoneCC>(Tile33);
            // Placing a Farmland object on (3,3) marks the tile as tilled, so the zone expects
            // planting instead of tilling.
            objectFactory.Create("Farmland", 3, 3);
            Assert.IsEqual(farmZones.Count(), 1);
            farm.planttype = objectTypeRepo.Get("Wheat");

            RunGeneralConsistencyTests();
            Assert.IsEqual(farm.tiles.Count(), 1);
            Assert.That(farm.tiles.Contains(Tile33));
            Assert.That(Tile33.IsTilled());
            Assert.IsEqual(farm.ToTill().Count(), 0);
            // Tilled and empty, the tile is in the PLANT state and appears in ToPlant, not ToTill.
            Assert.IsEqual(farm.GetState(Tile33), FarmZoneCC.TileState.PLANT);
            Assert.IsNotNull(farm.planttype);
            // Wheat's PlantInfo lists allowed tile types as a comma-separated string; the tile's
            // type name must be among them for planting to be valid.
            Assert.That(farm.planttype.CI<PlantInfo>().GrowsOnTile.CommaSplit().Contains(Tile33.type.name));
            Assert.That(farm.ToPlant().Count() == 1);
            Assert.That(farm.ToPlant().FirstOrDefault(ExtGameObject.Available) != null);
            Assert.That(behavioursAgriculture.PlantCrop(Lef) != null);
            yield return WaitForTaskGeneration(Lef);
            // Before planting, the only object on the tile is the Farmland.
            Assert.That(Tile33.stuffOnTile.Count() == 1);
            RunGeneralConsistencyTests(); // Examine task system
            yield return WaitForTaskCompletion<Actions.Plant>(Lef, 20);
            // After planting there are two: the Farmland and the new wheat plant, found below by
            // its object type.
            Assert.That(Tile33.stuffOnTile.Count() == 2);
            var plant = Tile33.stuffOnTile.FirstOrDefault(x => x.GetObjectType() == objectTypeRepo.Get("wheat"));
            Assert.That(plant != null);
            Assert.That(plant.HasComponent<PlantCC>());
            RunGeneralConsistencyTests();
        }

        [UnityTest]
        public IEnumerator PlantSeri()
        {
            // Setup bonfire
            yield return CreateBonfire();

            // Setup settler
            yield return SetupSettlerAndNavmesh();


            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Agriculture"), 1);
            FarmZoneCC farm = zoneManager.Create<FarmZoneCC>(Tile33);
            objectFactory.Create("Farmland", 3, 3);
            farm.planttype = objectTypeRepo.Get("wheat");

            RunGeneralConsistencyTests();
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            // The zone is fetched again after the reload, as in TillSeri.
            farm = farmZones[0];
            Assert.That(Tile33.IsTilled());
            Assert.That(farm.ToTill().Count() == 0);
            Assert.That(farm.ToPlant().Count() == 1);
            Assert.That(farm.ToPlant().FirstOrDefault(ExtGameObject.Available) != null);
            Assert.That(behavioursAgriculture.PlantCrop(Lef) != null);
            RunGeneralConsistencyTests();
            yield return WaitForTaskGeneration(Lef);
            // A round trip in the middle of the plant task, before the Plant action completes.
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            Assert.That(Tile33.stuffOnTile.Count() == 1);
            RunGeneralConsistencyTests(); // Examine task system
            yield return WaitForTaskCompletion<Actions.Plant>(Lef, 20);
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            Assert.That(Tile33.stuffOnTile.Count() == 2);
            var plant = Tile33.stuffOnTile.FirstOrDefault(x => x.GetObjectType() == objectTypeRepo.Get("wheat"));
            Assert.That(plant != null);
            Assert.That(plant.HasComponent<PlantCC>());
        }

        [UnityTest, NUnit.Framework.Ignore("sets farm.planttype directly, so SetPlantType never adds HarvestedBerries to the output stockpile's filter, which FreeTile needs")]
        public IEnumerator Harvest()
        {
            yield return CreateBonfire();

            yield return SetupSettlerAndNavmesh();

            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Agriculture"), 1);
            FarmZoneCC farm;
            farm = zoneManager.Create<FarmZoneCC>(Tile33);
            // A bush placed on the farm tile before the Farmland.
            var bushBerries = objectFactory.Create("BushBerries", 3, 3);
            var bb = bushBerries.GetComponent<PlantCC>();
            objectFactory.Create("Farmland", 3, 3);
            // Grow(10) advances the bush until IsGrown, so it appears in ToHarvest.
            bb.Grow(10);
            Assert.That(bb.IsGrown);
            Assert.IsEqual(farmZones.Count(), 1);

            // Create output stockpile
            Tile toOutput = tileManager.Get(5, 5);
            // A one-tile stockpile at (5,5) serves as the destination for harvested items.
            StockpileZoneCC sp = zoneManager.Create<StockpileZoneCC>(toOutput);
            Assert.IsEqual(sp.tiles.Count, 1);
            farm.outputStockpiles.Add(sp);

            farm.planttype = objectTypeRepo.Get("BushBerries");

            RunGeneralConsistencyTests();
            Assert.That(toOutput.Available());
            // FreeTile must pick the stockpile tile for HarvestedBerries, and Lef must be able to
            // reach it; otherwise no harvest task can be formed.
            Assert.IsNotNull(farm.outputStockpiles.FreeTile(objectTypeRepo.Get("HarvestedBerries")));
            Assert.IsEqual(farm.outputStockpiles.FreeTile(objectTypeRepo.Get("HarvestedBerries")), toOutput);
            Assert.IsEqual(Lef.CanAccess(toOutput), true);
            Assert.IsEqual(farm.ToHarvest().Count(), 1);
            Assert.IsEqual(farm.ToHarvest().NotNull().Count(), 1);
            Assert.That(bushBerries.Available());
            Assert.That(behavioursAgriculture.HarvestCrop(Lef) != null);
            yield return WaitForTaskGeneration(Lef);
            RunGeneralConsistencyTests(); // Examine task system
            // Once the task is assigned, both the output tile and the bush are reserved and no
            // longer Available.
            Assert.That(!toOutput.Available());
            Assert.That(!bushBerries.Available());
            // Harvesting runs as a Mine action on the bush, followed by a Drop onto the output
            // tile.
            Assert.IsNotNull(LefAction<Actions.Mine>());
            yield return WaitForTaskCompletion<Actions.Mine>(Lef, 10);
            RunGeneralConsistencyTests();
            Assert.That(!toOutput.Available());
            Assert.IsNotNull(LefAction<Actions.Drop>());
            Assert.IsEqual(LefAction<Actions.Drop>().tileToDropOn, toOutput);
        }
    }
}
