using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Actions;
using ModestTree;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using Zenject;

namespace Tests {

    /// <summary>
    /// Play tests for hauling into stockpile zones, each spawning a bonfire and a settler on a
    /// fresh map before building zones and items.
    /// </summary>
    public class StockpileZoneTest : AbstractMapBasedTest {


        [Inject] LocalNavMeshBuilder localNavMeshBuilder;

        [Inject] ZoneManager zoneManager;

        [Inject] TaskGroupRepo taskGroupRepo;
        [Inject] ReactiveCollection<StockpileZoneCC> stockpileZones;

        [Inject] BehavioursLogistics behavioursLogistics;

        /// <summary>
        /// Walks one log through the whole haul: task generation, pickup, carry and drop, checking
        /// reservations at every stage.
        /// </summary>
        [UnityTest]
        public IEnumerator ActorMovesLogToStockpile() {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            Tile targettile = tileManager.Get(7, 7);
            Tile[] tiles = new[] { targettile };
            StockpileZoneCC stockpile = zoneManager.Create<StockpileZoneCC>(tiles);

            ObjectType Log = objectTypeRepo.Get("log");
            stockpile.typeFilter.AddType(Log);
            GameObject item = objectFactory.Create(Log, 3, 3);

            /// here are the initial asserts
            Assert.That(Lef.workSystem.currentTask == null); // Lef no task
            Assert.That(Lef.GetComponent<CarryCC>() != null); // Lef can carry
            Assert.That(Lef.GetComponent<CarryCC>().carrying == null); // Lef carrying nothing
            Assert.That(stockpileZones.Count == 1); //Only one zone
            Assert.That(targettile.Available()); // The tile of the stockpile is available
            Assert.That(item.Available()); // item is available
            // priority of logistics task is set
            int p = Lef.workSystem.taskgrouppriority[taskGroupRepo.Get("Logistics")];
            Assert.That(p > 0);
            // The log must be the only tagged item, or the settler could pick a different object
            // and the later position checks would not hold.
            Assert.That(tagRepo.Items.Count() == 1);
            Assert.That(tagRepo.Items.Contains(item));

            Assert.That(item.Available());
            Assert.That(Lef.CanAccess(item));
            Assert.That(stockpile.typeFilter.AcceptsItem(item));
            Assert.That(zoneManager.NotStored(item));

            Assert.That(Lef.GetComponent<CarryCC>().carrying == null);
            RunGeneralConsistencyTests();

            /* After some time the settlers generate the task to store items */
            yield return WaitForTaskGeneration(Lef);
            RunGeneralConsistencyTests();

            // Both the item and the target tile are reserved as soon as the task exists, so no
            // other settler can claim either while Lef walks.
            Assert.That(!item.Available()); // the item is reserved
            Assert.That(!targettile.Available()); // the targettile is reserved

            Assert.That(LefAction<Goto>() != null); // Lef has a goto action
            Assert.That(LefAction<Actions.Drop>() != null); // Lef has a drop action
            Assert.That(LefAction<Actions.Pickup>() != null); // Lef has a pickup action

            /// After some time they should be finished with pickup
            yield return WaitForTaskCompletion<Pickup>(Lef, 10);

            RunGeneralConsistencyTests();
            Assert.That(Lef.GetComponent<CarryCC>().carrying != null); // Lef is carrying something
            Assert.That(!item.Available()); // the item is removed from available objs
            // The tile stays reserved while carrying, because the drop has not happened yet.
            Assert.That(!targettile.Available()); // the targettile is reseved

            Assert.That(LefAction<Goto>() != null); // Lef has a goto action to stockpile
            Assert.That(LefAction<Drop>() != null); // Lef has a drop action
            Assert.That(LefAction<Pickup>() == null); // Lef has no pickup action
            Assert.That(Lef.workSystem.currentTask != null);

            Assert.That(!item.Available()); // the item is removed from available objs
            Assert.That(!targettile.Available()); // the targettile is reseved             

            /// After some time they should finish with dropping
            yield return WaitForTaskCompletion<Drop>(Lef, 10);

            RunGeneralConsistencyTests();
            Assert.That(LefAction<Goto>() == null); // Lef has no action
            Assert.That(LefAction<Drop>() == null); // Lef has no action
            Assert.That(LefAction<Pickup>() == null); // Lef has no action
            Assert.That(Lef.GetComponent<CarryCC>().carrying == null);
            // After the drop both reservations are released, so the item and the tile read as
            // available again.
            Assert.That(tileManager.Get(item) == targettile); // item is on targettile
            Assert.That(item.Available()); // item is available on targettile
            Assert.That(targettile.Available()); // targettile is available and item on it
        }

        /// <summary>
        /// Same haul as above, but the game is saved and loaded at every stage to check that
        /// actions, reservations and carried items survive the round trip.
        /// </summary>
        [UnityTest]
        public IEnumerator ActorMovesLogToStockpileSeri() {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            Tile[] tiles = new[]{ tileManager.Get(7, 7) };

            StockpileZoneCC stockpile = zoneManager.Create<StockpileZoneCC>(tiles);

            ObjectType Log = objectTypeRepo.Get("log");
            stockpile.typeFilter.AddType(Log);
            objectFactory.Create(Log, 2, 2);

            /* wait some time */
            RunGeneralConsistencyTests();
            yield return WaitForTaskGeneration(Lef);
            RunGeneralConsistencyTests();
            Assert.That(!tileManager.Get(7, 7).Available()); // target tile reserved
            Assert.That(LefAction<Pickup>() != null); // Lef is picking up the log
            Assert.That(LefAction<Pickup>().objectToPickUp != null);

            // The pickup target must still be set after loading, or the settler would have nothing
            // to walk to.
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            Assert.That(!tileManager.Get(7, 7).Available()); // target tile reserved
            Assert.That(LefAction<Pickup>() != null); // Lef is picking up the log
            Assert.That(LefAction<Pickup>().objectToPickUp != null);

            yield return WaitForTaskCompletion<Pickup>(Lef, 10);
            RunGeneralConsistencyTests();

            Assert.That(LefAction<Pickup>() == null); // pickup action is removed
            Assert.That(Lef.GetComponent<CarryCC>().carrying != null); // CArying the log
            // Saving while carrying must keep the carried log and rebuild the pending drop action.
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            Assert.That(LefAction<Pickup>() == null); // pickup action is removed
            Assert.That(Lef.GetComponent<CarryCC>().carrying != null); // CArying the log
            Assert.That(Lef.workSystem.currentTask != null);
            Assert.That(Lef.workSystem.task != null);
            Assert.That(LefAction<Drop>() != null); // Drop action is now available
            Assert.That(!tileManager.Get(7, 7).Available()); // target tile reserved

            yield return WaitForTaskCompletion<Drop>(Lef, 10);

            RunGeneralConsistencyTests();
            Assert.That(LefAction<Drop>() == null); // Drop action is removed
            Assert.That(Lef.GetComponent<CarryCC>().carrying == null); // CArying nothing

            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            Assert.That(Lef.GetComponent<CarryCC>().carrying == null);
            Assert.That(tileManager.Get(7, 7).Available()); // target tile available
            Assert.That(tileManager.Get(7, 7).itemsOnTile.Count() == 1); // the item is on the tile
            Assert.That(tileManager.Get(2, 2).itemsOnTile.Count() == 0); // no item left on the source tile

            // A second round trip checks that loading an already loaded state is stable and does
            // not duplicate the item.
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            Assert.That(tileManager.Get(7, 7).Available()); // target tile available
            Assert.That(tileManager.Get(7, 7).itemsOnTile.Count() == 1); // the item is on the tile
            Assert.That(tileManager.Get(2, 2).itemsOnTile.Count() == 0); // no item left on the source tile

        }


        /// <summary>
        /// Two settlers start at the same time; only one may claim the single log, proving that
        /// reservations stop double claims.
        /// </summary>
        [UnityTest]
        public IEnumerator ActorsDontStealItems() {
            yield return CreateBonfire();
            GameObject actor_go1 = objectFactory.Create("settlerMale", 1, 1);
            ActorCC actor1 = actor_go1.GetComponent<ActorCC>();
            GameObject actor_go2 = objectFactory.Create("settlerMale", 2, 1);
            ActorCC actor2 = actor_go2.GetComponent<ActorCC>();

            ObjectType Log = objectTypeRepo.Get("log");

            Tile targettile = tileManager.Get(5, 5);
            Tile[] tiles = new[] { targettile};

            StockpileZoneCC stockpile = zoneManager.Create<StockpileZoneCC>(tiles);
            stockpile.typeFilter.AddType(Log);

            GameObject item = objectFactory.Create(Log, 2, 2);

            /// After spawning everything we have to wait for the settlers to generate their tasks
            yield return new WaitForSeconds(1);

            /// here are the initial asserts
            Assert.That(targettile.Available()); // target available
            Assert.That(item.Available()); // item is available

            // Activation happens only after the initial asserts so both settlers see the same free
            // item.
            actor1.SetFaction(Faction.Player);
            actor1.Activate();

            actor2.SetFaction(Faction.Player);
            actor2.Activate();

            yield return WaitForTaskGeneration(actor1);

            Assert.That(actor1.workSystem.currentTask.taskGroup.name == "Logistics");
            // The second settler may be idle or doing other work, but it must not hold a logistics
            // task for the same log.
            Assert.That(actor2.workSystem.currentTask == null 
                        || actor2.workSystem.currentTask.taskGroup.name != "Logistics");

            Assert.That(!item.Available());
            Assert.That(!targettile.Available());


            yield return WaitForTaskCompletion<Drop>(actor1, 10);

            Assert.That(tileManager.Get(item) == targettile); // item is on targettile
            Assert.That(item.Available()); // item is available on targettile
            Assert.That(targettile.Available()); // targettile is available and item on it
            // Exactly one item on the tile shows the log was dropped once, not twice.
            Assert.That(targettile.itemsOnTile.Count() == 1); // targettile has a item on it
        }

        /// <summary>
        /// Checks that items are matched only to stockpiles whose type filter accepts them.
        /// </summary>
        [UnityTest]
        public IEnumerator Redistribution() {
            /// checks proper item storage responsibilities
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            /// stockpile accepts no items
            StockpileZoneCC stockpile1 = zoneManager.Create<StockpileZoneCC>(new[] {
                                                            tileManager.Get(3, 3)});


            /// stockpile that accepts logs
            StockpileZoneCC stockpile2 = zoneManager.Create<StockpileZoneCC>(new[] {
                                                            tileManager.Get(5,5)});
            stockpile2.typeFilter.AddType(objectTypeRepo.Get("log"));


            // This name is capitalized while the other lookups use "log"; the count of 1 below
            // relies on it resolving to the same log type.
            objectFactory.Create("Log", 3, 3);

            Assert.IsEqual( behavioursLogistics.ItemsThatCanBeStoredInStockpile(Lef, stockpile1).Count(), 0);
            Assert.IsEqual( behavioursLogistics.ItemsThatCanBeStoredInStockpile(Lef, stockpile2).Count(), 1);

            Assert.IsNotNull(behavioursLogistics.Stockpile(Lef));
            RunGeneralConsistencyTests();
        }

        /// <summary>
        /// Checks that logistics keeps working for a second log after the first is stored, and
        /// ignores item types the zone does not accept.
        /// </summary>
        [UnityTest, NUnit.Framework.Ignore("needs two logs stacked on one tile (Log StackCount 2); InserterTest.TwoInputs and InsertersUnreservesCorrectly need StackCount 1")]
        public IEnumerator ActorMovesMultipleLogsToStockpile() {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            Tile tile = tileManager.Get(2, 2);
            StockpileZoneCC sp = zoneManager.Create<StockpileZoneCC>(new Tile[] { tile });
            sp.typeFilter.AddType(objectTypeRepo.Get("log"));

            GameObject item = objectFactory.Create("log", 1, 1);
            Assert.IsNotNull(behavioursLogistics.Stockpile(Lef));

            yield return WaitForTaskGeneration(Lef);
            // The extra five seconds give time to finish the full haul, since there is no wait on
            // the Drop action here.
            yield return new WaitForSeconds(5.0f);

            Assert.That(item.Available());
            Assert.That(tile.Available());
            Assert.IsEqual(tileManager.Get(item), tile);

            RunGeneralConsistencyTests();

            // add some minedrock to see if it is not picked up by logistics
            objectFactory.Create("minedrock", 7, 7);
            // Mined rock is not in the filter and the first log is already stored, so no stockpile
            // work should be found.
            Assert.IsNull(behavioursLogistics.Stockpile(Lef));
            
            // A new log is created on the same source tile to show that the now occupied target
            // tile still takes another log.
            GameObject item2 = objectFactory.Create("log", 1, 1);
            Assert.IsNotNull(behavioursLogistics.Stockpile(Lef));


            yield return new WaitForSeconds(10.0f);
            Assert.That(item2.Available());
            Assert.That(tile.Available());
            Assert.IsEqual(tileManager.Get(item2), tile);

            RunGeneralConsistencyTests();
        }
    }
}
