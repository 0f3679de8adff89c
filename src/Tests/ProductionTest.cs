/*
 * Checks how the settler Lef handles production work on a test map: building, tearing down, mining
 * and running a well workshop. Each test sets up a bonfire, the settler and the navmesh, and gives
 * Lef a work priority. It then places objects with objectFactory, asks behavioursProduction for a
 * job, and waits for the work system to generate and finish the task. The tests that call
 * SerializeAndDeserialize between stages look objects up again afterwards, through the injected
 * reactive collections or the tile's contents, rather than reusing earlier local references.
 * RunGeneralConsistencyTests follows most stages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Actions;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using ModestTree;
using UniRx;
using System.Xml.Serialization;

namespace Tests
{

    public class ProductionTest : AbstractMapBasedTest
    {
        [Inject] TaskGroupRepo taskGroupRepo;
        [Inject] BehavioursProduction behavioursProduction;
        [Inject] RecipieUtil recipieUtil;
        /// <summary>
        /// These reactive collections are where the tests read live controllers after a
        /// serialization round trip, so assertions run against the restored objects.
        /// </summary>
        [Inject] ReactiveCollection<ConstructionJobCC> constructionControllers;
        [Inject] ReactiveCollection<DeconstructCC> deconstructionControllers;
        [Inject] ReactiveCollection<ManualWorkshopCC> manualWorkshops;
        [Inject] ReactiveCollection<MiningJobCC> miningjobs;
        [Inject] ZoneManager zoneManager;

        [UnityTest] public IEnumerator ConstructWithoutFreeTiles()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();
            // Lef gets the Construction task group at priority 1 so that Construct takes this site
            // into account.
            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Construction"), 1);
            objectFactory.Create("Log", 1, 1);
            objectFactory.Create("Log", 1, 2);
            objectFactory.Create("MinedRock", 2, 2);
            var bonfire = objectFactory.Create("Bonfire", 3, 3, null, 0, 0, -1, Faction.Player);
            bonfire.Meta().SetFaction(Faction.Player);
            // Adding ConstructionJobCC with the Bonfire recipe turns the placed bonfire into a
            // construction site that needs ingredients, namely the two logs and the mined rock
            // created above.
            Container.InstantiateComponent<ConstructionJobCC>(bonfire).Init(objectTypeRepo.Get("Bonfire").recipeInfo);
            // All free tiles around the site but one are taken, so the three ingredients have
            // room for one drop and the site is skipped.
            var site = tileManager.Get(bonfire);
            // ToList takes a snapshot of the matching tiles before any rock is placed, so the
            // query is not re-run while the free tiles change. Skip(1) leaves the first free tile
            // empty.
            foreach (var tile in tileManager.TilesAround(bonfire, 10).Where(t => t != site && Tile.Free(t)).Skip(1).ToList())
                objectFactory.Create("Rock", tile.x, tile.y);
            // One frame passes so the new rocks are in place before Construct is asked.
            yield return null;
            Assert.IsNull(behavioursProduction.Construct(Lef));
        }

        /// <summary>
        /// Builds the same site as above, but does a serialization round trip both before and after
        /// the construction task is generated.
        /// </summary>
        [UnityTest] public IEnumerator ConstructABonfireSeri()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();
            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Construction"), 1);

            var w1 = objectFactory.Create("Log", 1, 1);
            var w2 = objectFactory.Create("Log", 1, 2);
            var s1 = objectFactory.Create("MinedRock", 2, 2);
            var bonfire = objectFactory.Create("Bonfire", 3, 3, null, 0, 0, -1, Faction.Player);
            bonfire.Meta().SetFaction(Faction.Player);
            Container.InstantiateComponent<ConstructionJobCC>(bonfire).Init(objectTypeRepo.Get("Bonfire").recipeInfo);
              
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            Assert.IsEqual(constructionControllers.AvailableElements().Count(), 1);
            // FetchIngredients must find the materials the Bonfire recipe is built from for Lef,
            // or no task can be built.
            Assert.IsNotNull(recipieUtil.FetchIngredients(recipieUtil.BuiltFrom(objectTypeRepo.Get("Bonfire").recipeInfo), Lef), "ingredients");
            Assert.IsNotNull(behavioursProduction.Construct(Lef));

            yield return WaitForTaskGeneration(Lef);
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            // For this layout the generated task holds 14 actions and claims all three
            // ingredients.
            Assert.IsEqual(Lef.workSystem.task.actions.Count(), 14);
            Assert.IsEqual(LefAction<Construct>().task.ingredients.Count(), 3);
            // After the task is generated, the job and every claimed ingredient report not
            // Available, so no other task can take them.
            Assert.That(!constructionControllers[0].Available());
            foreach (var ingredient in LefAction<Construct>().task.ingredients)
            {
                Assert.That(!ingredient.Available());
            }
        }

        [UnityTest] public IEnumerator DeConstructABonfire()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();
            RunGeneralConsistencyTests();

            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Construction"), 1);
            // The object type is looked up here as "bonfire"; construction above uses "Bonfire".
            var g = objectFactory.Create("bonfire", 3, 3, null, 0, 0, -1, Faction.Player);
            // Adding DeconstructCC marks the object for removal. The frame after it lets the
            // controller appear in deconstructionControllers.
            var dc = Container.InstantiateComponent<DeconstructCC>(g);
            yield return null;

            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            Assert.That(deconstructionControllers.Count() == 1);
            // dc is fetched again from the collection because the round trip above replaced the
            // objects.
            dc = deconstructionControllers[0];
            Assert.That(dc != null);
            Assert.That(dc.Available());
            Assert.That(dc.mark != null);
            Assert.That(behavioursProduction.Deconstruct(Lef) != null);

            yield return WaitForTaskGeneration(Lef);
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            Assert.That(LefAction<Deconstruct>() != null);
            dc = deconstructionControllers[0];
            Assert.That(dc.mark != null);
            // While the deconstruct task is running, tagRepo holds no items.
            Assert.That(tagRepo.Items.Count() == 0);
                
            // Waits for the Deconstruct action to finish, with a limit of 10 passed to the helper.
            yield return WaitForTaskCompletion<Deconstruct>(Lef,10);
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            // Once the task is done the controller is gone and tagRepo holds three items, the same
            // count as the bonfire's construction ingredients.
            Assert.That(deconstructionControllers.Count() == 0);
            Assert.That(tagRepo.Items.Count() == 3);
        }

        [UnityTest] public IEnumerator MineARockSeri()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();
            var r = objectFactory.Create("Rock", 3, 3); 
            var m = Container.InstantiateComponent<MiningJobCC>(r);

            // ss records how much mineable content the rock starts with; one finished Mine task
            // must leave exactly ss - 1.
            int ss = r.AccessMineableContent().Count();
            Assert.That(ss > 0);

            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Mining"), 1);
            yield return null;

            yield return SerializeAndDeserialize();

            RunGeneralConsistencyTests();
            // Single finds the rock on Tile33 again by type after the round trip and also asserts
            // that exactly one rock is there.
            r = Tile33.stuffOnTile.Single(c => c.GetObjectType() == objectTypeRepo.Get("rock"));
            m = r.GetComponent<MiningJobCC>();
            Assert.That(ss == r.AccessMineableContent().Count());
            Assert.That(m.mark != null);
            Assert.That(miningjobs.Count()==1);
            Assert.That(miningjobs.AvailableElements().Count() == 1);
            // Lef must be able to reach the one available mining job, or Mine has nothing to
            // choose.
            Assert.That(miningjobs.AvailableElements().Where(Lef.CanAccess).Count() == 1);
            Assert.That(behavioursProduction.Mine(Lef) != null);

            yield return WaitForTaskGeneration(Lef);
            yield return SerializeAndDeserialize();

            RunGeneralConsistencyTests();
            r = Tile33.stuffOnTile.Single(c => c.GetObjectType() == objectTypeRepo.Get("Rock"));
            m = r.GetComponent<MiningJobCC>();
            Assert.That(LefAction<Mine>()!=null);
            // The generated Mine action must point at the rock's mining job.
            Assert.That(LefAction<Mine>().miningjob != null);
            Assert.That(LefAction<Mine>().miningjob.GetObjectType() == objectTypeRepo.Get("Rock"));
            yield return WaitForTaskCompletion<Mine>(Lef, 25);
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            r = Tile33.stuffOnTile.Single(c => c.GetObjectType() == objectTypeRepo.Get("Rock"));
            Assert.That(r.AccessMineableContent().Count() == ss - 1);
        }

        /// <summary>
        /// Adds each prerequisite for well production in turn: a recipe job, a stockpile zone, a
        /// WaterBucket filter on it, and finally linking it as an output stockpile. ActiveJobs
        /// stays empty until the last step and then reports one job.
        /// </summary>
        [UnityTest] public IEnumerator WellSetup()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();
            RunGeneralConsistencyTests();

            var wellgo = objectFactory.Create("Well", 3, 3);
            var ws = wellgo.GetComponent<ManualWorkshopCC>();

            Assert.IsNotNull(ws);
            Assert.IsEqual(ws.outputStockpiles.Count(), 0);
            Assert.IsEqual(ws.jobs.Count(), 0);
            Assert.IsEqual(ws.ActiveJobs().Count(), 0);
            // ActiveJobs is asserted to be non-null as well as empty at each stage.
            Assert.IsNotNull(ws.ActiveJobs());
            RunGeneralConsistencyTests();

            // The well's first recipe is queued as a job, but without an output stockpile it is
            // not yet active.
            var recipie = ws.type.recipies.First();
            ws.jobs.Add(recipie);
            Assert.IsEqual(ws.ActiveJobs().Count(), 0);
            Assert.IsNotNull(ws.ActiveJobs());
            RunGeneralConsistencyTests();



            StockpileZoneCC sp = zoneManager.Create<StockpileZoneCC>(new[] {Tile55});
            Assert.IsEqual(ws.ActiveJobs().Count(), 0);
            Assert.IsNotNull(ws.ActiveJobs());
            RunGeneralConsistencyTests();
            sp.typeFilter.AddType(objectTypeRepo.Get("WaterBucket"));
            Assert.IsEqual(ws.ActiveJobs().Count(), 0);
            Assert.IsNotNull(ws.ActiveJobs());
            RunGeneralConsistencyTests();
            ws.outputStockpiles.Add(sp);
            Assert.IsEqual(ws.ActiveJobs().Count(), 1);
            Assert.IsNotNull(ws.ActiveJobs());

        }

        /// <summary>
        /// Runs the well production flow without serialization, from job setup to the settler
        /// carrying the output.
        /// </summary>
        [UnityTest]
        public IEnumerator WellProduction()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            var wellgo = objectFactory.Create("Well", 3, 3);
            var ws = wellgo.GetComponent<ManualWorkshopCC>();
            var recipie = ws.type.recipies.First();
            StockpileZoneCC sp = zoneManager.Create<StockpileZoneCC>(new[] { Tile55 });
            ws.jobs.Add(recipie);
            sp.typeFilter.AddType(objectTypeRepo.Get("WaterBucket"));
            ws.outputStockpiles.Add(sp);

            Assert.IsEqual(ws.outputStockpiles.Count(), 1);
            Assert.IsEqual(ws.outputStockpiles[0].tiles.Count, 1);
            // The output stockpile is a single tile, Tile55, so TotalTileCount is 1.
            Assert.IsEqual(ws.outputStockpiles.TotalTileCount(), 1);
            RunGeneralConsistencyTests();

            // Here workshop priority is keyed by the plain string "Well"; the next test uses the
            // Well type's name.
            Lef.workSystem.workshoppriority.AddReplace("Well", 1);            

            Assert.IsNotNull(behavioursProduction.Produce(Lef));

            yield return WaitForTaskGeneration(Lef);
            RunGeneralConsistencyTests();
           

            Assert.IsNotNull(LefAction<Produce>());
            // A produce task has two actions here: the Produce action first, then a Drop action.
            Assert.IsEqual(Lef.workSystem.task.actions.Count(), 2);

            yield return WaitForTaskCompletion<Produce>(Lef, 25);
            RunGeneralConsistencyTests();
            // After Produce completes, one item exists in tagRepo and Lef is carrying something.
            // The same task, still two actions long, now has Drop as its current action.
            Assert.IsEqual(tagRepo.Items.Count, 1);
            Assert.IsNotNull(Lef.GetComponent<CarryCC>().carrying);
            Assert.IsNotNull(Lef.workSystem.task);
            Assert.IsEqual(Lef.workSystem.task.actions.Count(), 2);
            Assert.IsNotNull(LefAction<Drop>());
        }

        /// <summary>
        /// Runs the well production flow with a serialization round trip between each stage. The
        /// workshop is fetched again from manualWorkshops after the first round trip.
        /// </summary>
        [UnityTest]
        public IEnumerator WellProductionSeri()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            var wellgo = objectFactory.Create("Well", 3, 3);
            var ws = wellgo.GetComponent<ManualWorkshopCC>();
            StockpileZoneCC sp = zoneManager.Create<StockpileZoneCC>(new[] { Tile55 });
            sp.typeFilter.AddType(objectTypeRepo.Get("WaterBucket"));
            ws.outputStockpiles.Add(sp);

            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            Lef.workSystem.workshoppriority.AddReplace(objectTypeRepo.Get("Well").name, 1);
            Assert.IsEqual(manualWorkshops.Count(),1);
            Assert.IsEqual(manualWorkshops.AvailableElements().Count(), 1);
            // Exactly one workshop has a priority of at least 1 for Lef, looked up by its type
            // name.
            Assert.IsEqual(manualWorkshops.Where(w=>Lef.workSystem.workshoppriority[w.type.name]>=1).Count(),1);
            ws = manualWorkshops[0];

            Assert.IsNotNull(ws);
            Assert.IsEqual(ws.jobs.Count(), 1);
            Assert.IsEqual(ws.outputStockpiles.Count(), 1);
            Assert.IsEqual(ws.outputStockpiles[0].tiles.Count, 1);
            Assert.IsEqual(ws.outputStockpiles.TotalTileCount(), 1);
            Assert.IsEqual(ws.ActiveJobs().Count(), 1);
            // For production to start, the job must want more output and the output stockpiles
            // must have a free tile for a WaterBucket.
            Assert.IsEqual(ws.ProduceMoreOf(ws.jobs[0]), true);
            Assert.IsNotNull(ws.ActiveJobs());
            Assert.IsNotNull(ws.outputStockpiles.FreeTile(objectTypeRepo.Get("WaterBucket")));

            Assert.IsNotNull(behavioursProduction.Produce(Lef));
            yield return WaitForTaskGeneration(Lef);
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            Assert.IsNotNull(LefAction<Produce>());
            Assert.IsEqual(Lef.workSystem.task.actions.Count(), 2);

            yield return WaitForTaskCompletion<Produce>(Lef, 25);
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            Assert.IsEqual(tagRepo.Items.Count, 1);
            Assert.IsNotNull(Lef.GetComponent<CarryCC>().carrying);
            Assert.IsNotNull(Lef.workSystem.task);
            Assert.IsEqual(Lef.workSystem.task.actions.Count(), 2);
            Assert.IsNotNull(LefAction<Drop>());

        }
    }
}
