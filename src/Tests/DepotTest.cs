/*
 * Exercises a depot made of a Depot5x5 storage object, a DepotEntry hopper at 3,3 and a DepotExit
 * hopper at 7,7. The setup tests check that after a frame the storage has a crane, hoppers and
 * storage, and that both hoppers are registered with it and point back to it. StoreALog follows
 * one log placed on the entry tile through the crane job's states, from MOVETOPICKUP to
 * MOVETOTARGET, until it lands on a storage tile. It waits on each state change with
 * WaitUntilWithTimeout. The Seri variants reload the scene and then reach the new depot through
 * the injected depotStorageCollection and the hoppers through tagRepo.
 */
using Tests;
using UnityEngine.TestTools;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using ModestTree;

namespace Tests {
	public class DepotTest : AbstractMapBasedTest {

		public DepotTest() {
		}

		/// <summary>
		/// After a reload, this collection is how the tests reach the current DepotStorageCC. Two
		/// tests expect its Count to be exactly one.
		/// </summary>
		[Inject]
		ReactiveCollection<DepotStorageCC> depotStorageCollection;









		[UnityTest]
		public IEnumerator BasicSetup() {
			var depot_go = objectFactory.Create("Depot5x5",5,5);
			var depot = depot_go.GetComponent<DepotStorageCC>();
			Assert.IsNotNull(depot);

			var entry = objectFactory.Create("DepotEntry",3,3);
			var exit = objectFactory.Create("DepotExit",7,7);

			// One frame lets the depot wire up its crane and hoppers. No job is assigned while
			// nothing sits on the entry.
			yield return null;
			Assert.IsNotNull(depot.crane);
			Assert.IsNull(depot.currentJob);

			Assert.IsNotNull(depot.hoppers);
			Assert.IsNotNull(depot.storage);

			var entryhopper = entry.GetComponent<EntryHopperCC>();
			Assert.IsNotNull(entryhopper);
			Assert.That(depot.hoppers.EntryHoppers.Contains(entryhopper));
			var exithopper = exit.GetComponent<ExitHopperCC>();
			Assert.IsNotNull(exithopper);
			Assert.That(depot.hoppers.ExitHoppers.Contains(exithopper));

			// Each hopper refers back to the same depot that lists it.
			Assert.IsEqual(entryhopper.depot, depot);
			Assert.IsEqual(exithopper.depot, depot);

			RunGeneralConsistencyTests();
		}

		[UnityTest]
		public IEnumerator BasicSetupSeri() {
			var depot_go = objectFactory.Create("Depot5x5",5,5);
			var depot = depot_go.GetComponent<DepotStorageCC>();
			Assert.IsNotNull(depot);

			var entry =  objectFactory.Create("DepotEntry",3,3);
			var exit = objectFactory.Create("DepotExit",7,7);
			var entryhopper = entry.GetComponent<EntryHopperCC>();
			var exithopper = exit.GetComponent<ExitHopperCC>();


			// Consistency is checked before any frame has passed, and again after two round trips
			// with a frame between them.
			RunGeneralConsistencyTests();
			yield return SerializeAndDeserialize();

			RunGeneralConsistencyTests();
			yield return null;

			RunGeneralConsistencyTests();
			yield return SerializeAndDeserialize();

			depot = depotStorageCollection[0];
			// Single throws on zero matches or on more than one match, so these lines also prove
			// the reload produced exactly one entry hopper and one exit hopper.
			entryhopper = tagRepo.AllObjects.Single(ExtGameObject.HasComponent<EntryHopperCC>).GetComponent<EntryHopperCC>();
			exithopper = tagRepo.AllObjects.Single(ExtGameObject.HasComponent<ExitHopperCC>).GetComponent<ExitHopperCC>();

			Assert.IsNotNull(depot.crane);
			Assert.IsNotNull(depot.hoppers);
			Assert.IsNotNull(depot.storage);

			Assert.IsNotNull(entryhopper);
			Assert.That(depot.hoppers.EntryHoppers.Contains(entryhopper));

			Assert.IsNotNull(exithopper);
			Assert.That(depot.hoppers.ExitHoppers.Contains(exithopper));

			Assert.IsEqual(entryhopper.depot, depot);
			Assert.IsEqual(exithopper.depot, depot);

			RunGeneralConsistencyTests();
		}


		[UnityTest]
		public IEnumerator StoreALog() {
			var depot_go = objectFactory.Create("Depot5x5",5,5);
			var depot = depot_go.GetComponent<DepotStorageCC>();
			Assert.IsNotNull(depot);

			var entry = objectFactory.Create("DepotEntry",3,3);
			var exit = objectFactory.Create("DepotExit",7,7);

			yield return null;

			// The log is placed on the entry hopper's tile, which lets the depot create a
			// transport job for it.
			var item = objectFactory.Create("Log",3, 3);
			RunGeneralConsistencyTests();
			Assert.IsNull(depot.currentJob);
			// Waits up to ten seconds for the depot to take the job. The message names the step
			// that timed out.
			yield return new WaitUntilWithTimeout(() => { return depot.currentJob != null;
			}, "Depot get job", 10.0f);
			RunGeneralConsistencyTests();
			Assert.IsNotNull(depot.currentJob);
			// A fresh job starts in MOVETOPICKUP and carries the log that was just created.
			Assert.IsEqual(depot.currentJob.craneState , Depot.AbstractCraneJob.CraneState.MOVETOPICKUP);
			Assert.IsEqual(((Depot.DepotCraneTransportJob)depot.currentJob).itemToTransport , item);

			// The target tile is kept in a local variable because currentJob may already be null
			// once the drop has finished.
			var targetTile = depot.currentJob.targetTile;
			Assert.IsEqual(depot.currentJob.fromTile , Tile33);
			Assert.IsNotEqual(targetTile , Tile33);
			// While the job runs, both the chosen storage tile and the log are unavailable. The
			// pickup tile is the entry at 3,3.
			Assert.That(!targetTile.Available());
			Assert.That(!item.Available());
			yield return new WaitUntilWithTimeout(() => { return  depot.currentJob.craneState != Depot.AbstractCraneJob.CraneState.MOVETOPICKUP;
			}, "Depot pickup", 10.0f);
			RunGeneralConsistencyTests();
			Assert.IsEqual(depot.currentJob.craneState , Depot.AbstractCraneJob.CraneState.MOVETOTARGET);

			// Either a cleared job or a state past MOVETOTARGET counts as the drop being done.
			yield return new WaitUntilWithTimeout(() => { return depot.currentJob == null || depot.currentJob.craneState != Depot.AbstractCraneJob.CraneState.MOVETOTARGET;
			}, "Depot drop", 10.0f);
			RunGeneralConsistencyTests();
			// After the drop the storage tile is available again and holds the log, which is
			// available too.
			Assert.That(targetTile.Available());
			Assert.That(targetTile.itemsOnTile.Contains(item));
			Assert.That(item.Available());
		}




		[NUnit.Framework.Ignore("PickerCC.currentJob is abstract-typed, so not serialized, and OnAfterDeserialize drops it: no CANCELLED job survives a reload")]
		[UnityTest]
		public IEnumerator StoreALogSeri1() {
			var depot_go = objectFactory.Create("Depot5x5",5,5);
			var depot = depot_go.GetComponent<DepotStorageCC>();
			Assert.IsNotNull(depot);

			var entry = objectFactory.Create("DepotEntry",3,3);
			var exit = objectFactory.Create("DepotExit",7,7);


			yield return null;

			 objectFactory.Create("Log",3, 3);
			RunGeneralConsistencyTests();
			Assert.IsNull(depot.currentJob);
			yield return new WaitUntilWithTimeout(() => { return depot.currentJob != null;
			}, "Depot get job", 10.0f);


			depot = depotStorageCollection[0];
			Assert.IsNotNull(depot);
			Assert.IsNotNull(depot.currentJob);
			// The job type is checked before the reload, so the same check after it shows the job
			// came back as the same kind.
			Assert.IsEqual(depot.currentJob.GetType(), typeof(Depot.DepotCraneTransportJob));

			yield return SerializeAndDeserialize();

			Assert.IsEqual(depotStorageCollection.Count, 1);
			depot = depotStorageCollection[0];
			Assert.IsNotNull(depot);
			Assert.IsNotNull(depot.currentJob);
			Assert.IsEqual(depot.currentJob.GetType(), typeof(Depot.DepotCraneTransportJob));
			// After reloading right after the job was assigned, the job is expected to be
			// CANCELLED. The log should stay available on the entry tile at 3,3.
			Assert.IsEqual(depot.currentJob.craneState , Depot.AbstractCraneJob.CraneState.CANCELLED);


			RunGeneralConsistencyTests();
			Assert.That(Tile33.Available());

			Assert.That(Logbert.Available());
			Assert.IsEqual(tileManager.Get(Logbert),Tile33);


		}



		[NUnit.Framework.Ignore("PickerCC.currentJob is abstract-typed, so not serialized, and OnAfterDeserialize drops it: no CANCELLED job survives a reload")]
		[UnityTest]
		public IEnumerator StoreALogSeri2() {
			var depot_go = objectFactory.Create("Depot5x5",5,5);
			var depot = depot_go.GetComponent<DepotStorageCC>();
			Assert.IsNotNull(depot);

			objectFactory.Create("DepotEntry",3,3);
			objectFactory.Create("DepotExit",7,7);


			yield return null;

			 objectFactory.Create("Log",3, 3);
			RunGeneralConsistencyTests();
			Assert.IsNull(depot.currentJob);
			yield return new WaitUntilWithTimeout(() => { return depot.currentJob != null;
			}, "Depot get job", 10.0f);

			// This variant reloads only after the crane has left MOVETOPICKUP. Even then, the log
			// is expected to end up back on 3,3 with a cancelled job.
			yield return new WaitUntilWithTimeout(() => { return depot.currentJob.craneState != Depot.AbstractCraneJob.CraneState.MOVETOPICKUP;
			}, "Depot pickup", 10.0f);
			yield return null;
			yield return SerializeAndDeserialize();
			Assert.IsEqual(depotStorageCollection.Count, 1);
			depot = depotStorageCollection[0];
			Assert.IsEqual(depot.currentJob.craneState , Depot.AbstractCraneJob.CraneState.CANCELLED);

			RunGeneralConsistencyTests();
			Assert.That(Tile33.Available());

			Assert.That(Logbert.Available());
			Assert.IsEqual(tileManager.Get(Logbert),Tile33);
		}
	}

}
