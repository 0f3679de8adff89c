/*
 * Tests a settler's task-group leveling and a tamed pig doing hauling work. The leveling test sets
 * a base level and adds experience twice. The hauling test removes Lef, makes a pig part of the
 * player faction and resets its work system. It then follows a log from pickup to drop on a
 * stockpile tile, checking at each stage whether the log and the target tile are available.
 */
using System.Collections;
using Actions;
using ModestTree;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using System.Linq;
using UniRx;

namespace Tests
{
    public class ProfessionTest : AbstractMapBasedTest
    {
        [Inject]
        ObjectDestroyer objectDestroyer;
        [Inject]
        ZoneManager zoneManager;
        [Inject]
        ReactiveCollection<StockpileZoneCC> stockpileZones;
        [Inject] TaskGroupRepo taskGroupRepo;

        [UnityTest]
        public IEnumerator SettlerLevelsUp()
        {
            yield return SetupSettlerAndNavmesh();
            var tg = taskGroupRepo.Get("Construction");
            // The Construction level starts at exactly 1, so both experience gains are measured
            // from a known level.
            Lef.workSystem.taskgrouplevel[tg] = 1f;
            // At level 1 a level needs 3 + 2^1 = 5 points, so two gains of 2.5 make level 2.
            Lef.workSystem.AddTaskGroupLevelXP(tg, 2.5f / tg.ExperienceFactor);
            Lef.workSystem.AddTaskGroupLevelXP(tg, 2.5f / tg.ExperienceFactor);
            Assert.IsEqual(Lef.workSystem.GetTaskGroupLevelBase(tg), 2);
        }

        [UnityTest]
        public IEnumerator TamedPigMovesLogToStockpile()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();
            // Lef is destroyed so the log can't be hauled by the settler.
            objectDestroyer.Destroy(Lef.gameObject);

            var TargetTile = Tile55;
            var stockpile = zoneManager.Create<StockpileZoneCC>(new[] { Tile55 });
            stockpile.typeFilter.AddType(objectTypeRepo.Get("Log"));
            var item = objectFactory.Create("Log", 3, 3);
            Assert.That(stockpileZones.Count==1);
            Assert.That(TargetTile.Available());
            Assert.That(item.Available());

            var pig_go = objectFactory.Create(objectTypeRepo.Get("pig"), tileManager.Get(1, 1));
            var pig_ac = pig_go.GetComponent<ActorCC>();
            RunGeneralConsistencyTests();
            pig_ac.SetFaction(Faction.Player);
            // ResetWorkSystem comes after SetFaction. Afterwards the pig is asserted to have
            // Logistics priority 1.
            pig_ac.ResetWorkSystem();

            Assert.IsEqual(pig_ac.workSystem.taskgrouppriority[taskGroupRepo.Get("Logistics")], 1);
            Assert.That(tagRepo.Items.Count() == 1);
            Assert.That(tagRepo.Items.Contains(item));
            Assert.That(item.Available());
            Assert.That(pig_ac.CanAccess(item));
            Assert.That(stockpile.typeFilter.AcceptsItem(item));
            Assert.That(zoneManager.NotStored(item));
            Assert.That(pig_ac.GetComponent<CarryCC>().carrying == null);
            RunGeneralConsistencyTests();


            yield return WaitForTaskGeneration(pig_ac);
            RunGeneralConsistencyTests();

            // Once the task is generated, both the log and the target tile are reserved (not
            // Available). They stay reserved through the pickup and become available again only
            // after the drop.
            Assert.That(!item.Available());
            Assert.That(!TargetTile.Available());
            yield return WaitForTaskCompletion<Pickup>(pig_ac, 10);
            RunGeneralConsistencyTests();
            Assert.That(pig_ac.GetComponent<CarryCC>().carrying != null);
            Assert.That(!item.Available());
            Assert.That(!TargetTile.Available());
            Assert.That(pig_ac.workSystem.currentTask != null);
            Assert.That(!item.Available());
            Assert.That(!TargetTile.Available());
            yield return WaitForTaskCompletion<Drop>(pig_ac, 20);
            RunGeneralConsistencyTests();
            Assert.That(pig_ac.GetComponent<CarryCC>().carrying == null);
            // tileManager.Get(item, 0, 0) gives the log's current tile, which must be the
            // stockpile tile.
            Assert.That(tileManager.Get(item, 0, 0) == TargetTile);
            Assert.That(item.Available());
            Assert.That(TargetTile.Available());

        }
    }
}
