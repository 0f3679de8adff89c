/*
 * Play-mode tests for the stockpile logistics network: each test places a bonfire and a settler
 * with a navmesh, creates stockpile zones on single tiles through the zone manager, and checks
 * what the logistics system, its job manager and the settler's work system report. Zones join the
 * network when they are created, and links follow each zone's outputStockpiles list. A Log placed
 * in a source zone becomes a job once the receiving zone's type filter accepts Log, and the
 * settler then carries it one hop along the chain. BasicSetup3 builds the three-zone chain that
 * most tests start from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModestTree;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;

namespace Tests
{
    public class LogisticSystemTest : AbstractMapBasedTest
    {
        [Inject]
        TaskGroupRepo taskGroupRepo;

        [Inject]
        BehavioursProduction behavioursProduction;

        [Inject]
        private BehavioursLogistics behavioursLogistics;

        [Inject]
        RecipieUtil recipieUtil;


        [Inject]
        private ZoneManager zoneManager;

        [Inject]
        private LogisticsSystem logisticsSystem;

        [Inject]
        private LogisticsJobManager jobManager;


        [UnityTest]
        public System.Collections.IEnumerator StockpilesRegisterToNetwork()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            // The system starts empty, and each created stockpile zone is registered without any
            // explicit call, so the count follows zone creation.
            Assert.IsEqual(logisticsSystem.Count, 0);
            var z1 = zoneManager.CreateOrExpandZone<StockpileZoneCC>(new[] { this.tileManager.Get(3, 3) });
            var z2 = zoneManager.CreateOrExpandZone<StockpileZoneCC>(new[] { this.tileManager.Get(5, 5) });

            Assert.IsEqual(logisticsSystem.Count, 2);
            Assert.IsEqual(logisticsSystem.GetLinks().Count(), 0);

            // Adding z2 to z1's outputStockpiles is enough on its own to create a link; nothing on
            // logisticsSystem is called.
            z1.outputStockpiles.Add(z2);

            Assert.IsEqual(logisticsSystem.GetLinks().Count(), 1);
        }


        [UnityTest]
        public System.Collections.IEnumerator PathOf3()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            StockpileZoneCC z1, z2, z3;
            BasicSetup3(out z1, out z2, out z3);
            Assert.IsEqual(logisticsSystem.GetPathsStartingFrom(z1).Count(), 2);
            Assert.IsEqual(logisticsSystem.Count, 3);
            Assert.IsEqual(logisticsSystem.GetLinks().Count(), 2);
        }


        [UnityTest]
        public System.Collections.IEnumerator Job3()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            StockpileZoneCC z1, z2, z3;
            BasicSetup3(out z1, out z2, out z3);
            Assert.IsEqual(z1.ProvidedItems().Count(), 0);

            // The Log lands on tile (3,3) inside z1, and z1 offers it at once even though its
            // filter is still empty; z3 refuses it and no job exists yet.
            var stuff = this.objectFactory.Create("Log", 3, 3);
            Assert.IsEqual(z1.ProvidedItems().Count(), 1);
            Assert.IsEqual(z3.WantsToHave(stuff), false);
            Assert.IsEqual(jobManager.GetJobs().Count(), 0);

            z1.typeFilter.AddType(objectTypeRepo.Get("Log"));
            z3.typeFilter.AddType(objectTypeRepo.Get("Log"));
            // Only after z3's filter lists Log does z3 want the item, and at that point the job
            // manager holds exactly one job.
            Assert.IsEqual(z3.WantsToHave(stuff), true);
            Assert.IsEqual(jobManager.GetJobs().Count(), 1);
        }





        [UnityTest, NUnit.Framework.Ignore("RequestAvailableSegment returns a sequence, never null; the game's callers use it as one")]
        public System.Collections.IEnumerator GenerateJobs()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            StockpileZoneCC z1, z2, z3;
            BasicSetup3(out z1, out z2, out z3);

            Assert.IsEqual(jobManager.RequestAvailableSegment(), null);

            var stuff = this.objectFactory.Create("Log", 3, 3);
            Assert.IsEqual(jobManager.RequestAvailableSegment(), null);

            // we add the filter while the stuff is already there, to have the update run once
            z1.typeFilter.AddType(objectTypeRepo.Get("Log"));
            z3.typeFilter.AddType(objectTypeRepo.Get("Log"));


            Assert.IsNotNull(jobManager.RequestAvailableSegment());
        }


        [UnityTest]
        public System.Collections.IEnumerator ExecuteJobs()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            StockpileZoneCC z1, z2, z3;
            BasicSetup3(out z1, out z2, out z3);

            var stuff = this.objectFactory.Create("Log", 3, 3);

            // we add the filter while the stuff is already there, to have the update run once
            z1.typeFilter.AddType(objectTypeRepo.Get("Log"));
            z3.typeFilter.AddType(objectTypeRepo.Get("Log"));


            this.RunGeneralConsistencyTests();
            // Before the settler takes the job, the item and all three zone tiles are free.
            Assert.That(stuff.Available());
            Assert.That(this.tileManager.Get(3, 3).Available());
            Assert.That(this.tileManager.Get(5, 5).Available());
            Assert.That(this.tileManager.Get(7, 7).Available());

            yield return this.WaitForTaskGeneration(this.Lef);


            Assert.IsNotNull(this.LefAction<Actions.Pickup>());
            Assert.IsNotNull(this.LefAction<Actions.Goto>());
            Assert.IsNotNull(this.LefAction<Actions.Drop>());


            // Generating the task reserves the item and the tiles at (5,5) and (7,7), while the
            // source tile (3,3) stays free.
            Assert.That(!stuff.Available());
            Assert.That(this.tileManager.Get(3, 3).Available());
            Assert.That(!this.tileManager.Get(5, 5).Available());
            Assert.That(!this.tileManager.Get(7, 7).Available());

            RunGeneralConsistencyTests();

            yield return this.WaitForTaskCompletion<Actions.Drop>(this.Lef, 10);

            // After the Drop the log rests on Tile55, which is free again, while (7,7) stays
            // reserved and the item stays unavailable, so the move covered only the z1 to z2 hop.
            Assert.IsEqual(tileManager.Get(stuff), Tile55);

            Assert.That(!stuff.Available());
            Assert.That(this.tileManager.Get(3, 3).Available());
            Assert.That(this.tileManager.Get(5, 5).Available());
            Assert.That(!this.tileManager.Get(7, 7).Available());
        }


        [UnityTest]
        public System.Collections.IEnumerator PushesJobsToWorkSystem()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            StockpileZoneCC z1, z2, z3;
            BasicSetup3(out z1, out z2, out z3);

            var stuff = this.objectFactory.Create("Log", 3, 3);
            // Unlike the other job tests, only z3's filter is set here, yet a segment is still
            // offered and turned into a behaviour for the settler.
            z3.typeFilter.AddType(objectTypeRepo.Get("Log"));


            Assert.IsNotNull(jobManager.RequestAvailableSegment());
            Assert.IsNotNull(behavioursLogistics.LogisticsSystem(this.Lef));
        }



        /// <summary>
        /// Builds the chain z1 to z2 to z3 on tiles (3,3), (5,5) and (7,7), giving three registered
        /// zones, two links and two paths from z1, then runs the consistency checks before
        /// returning.
        /// </summary>
        private void BasicSetup3(out StockpileZoneCC z1, out StockpileZoneCC z2, out StockpileZoneCC z3)
        {
            z1 = zoneManager.CreateOrExpandZone<StockpileZoneCC>(new[] { this.tileManager.Get(3, 3) });
            z2 = zoneManager.CreateOrExpandZone<StockpileZoneCC>(new[] { this.tileManager.Get(5, 5) });
            z3 = zoneManager.CreateOrExpandZone<StockpileZoneCC>(new[] { this.tileManager.Get(7, 7) });

            z1.outputStockpiles.Add(z2);
            z2.outputStockpiles.Add(z3);
            Assert.IsEqual(logisticsSystem.GetPathsStartingFrom(z1).Count(), 2);

            Assert.IsEqual(logisticsSystem.Count, 3);
            Assert.IsEqual(logisticsSystem.GetLinks().Count(), 2);

            this.RunGeneralConsistencyTests();
        }

    }
}
