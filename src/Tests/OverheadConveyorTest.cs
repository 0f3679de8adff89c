/*
 * Play-mode tests that build overhead conveyor layouts with objectFactory, let a few frames pass,
 * and then check neighbour counts, networks, paths, carts and cart jobs. Each test places pieces
 * on grid cells and reads the results from the injected networkManager and the injected carts and
 * conveyors collections, which the tests index in creation order. The Seri tests repeat their
 * checks after SerializeAndDeserialize. After each round trip they fetch pieces again from the
 * collections instead of reusing the earlier references. Job tests link a source station to a
 * target, put a Log on the source cell and wait, with time limits, on the cart's job and position.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.TestTools;
using ModestTree;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using UniRx;
using Zenject;

namespace Tests
{
    public class OverheadConveyorTest : AbstractMapBasedTest
    {
        /// <summary>
        /// Answers the network and path queries over the placed pieces; the tests check
        /// connectivity through it rather than through the pieces themselves.
        /// </summary>
        [Inject]
        OverheadConveyorNetworkManager networkManager;

		/// <summary>
		/// Carts present in the scene; in every layout here the tests expect exactly one entry and
		/// read it as carts[0].
		/// </summary>
		[Inject]
		ReactiveCollection<OverheadConveyorCartCC> carts;

		/// <summary>
		/// Conveyor pieces, indexed by the tests in creation order, so conveyors[0] is the first
		/// piece placed and conveyors[4] the fifth.
		/// </summary>
		[Inject]
		ReactiveCollection<OverheadConveyorCC> conveyors;

        public OverheadConveyorTest() {
        }

		// A Test behaves as an ordinary method
		[UnityTest]
		public IEnumerator BasicSetupSeri() {

			// Three pieces in one column at (5,2), (5,3) and (5,4): each end touches one piece and
			// the middle touches two, which the counts below check.
			var c1 = objectFactory.Create("OverheadConveyorPath", 5, 2).GetComponent<OverheadConveyorCC>();
			var c2 = objectFactory.Create("OverheadConveyorPath", 5, 3).GetComponent<OverheadConveyorCC>();
			var c3 = objectFactory.Create("OverheadConveyorPath", 5, 4).GetComponent<OverheadConveyorCC>();

			// Five frames pass before any assert; the checks below expect the connections and the
			// network to be in place by then.
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			Assert.IsEqual(conveyors[0].connectedNodes.Count, 1);
			Assert.IsEqual(conveyors[1].connectedNodes.Count, 2);
			Assert.IsEqual(conveyors[2].connectedNodes.Count, 1);
			RunGeneralConsistencyTests();
			// The same neighbour counts must hold after the round trip; they are read through the
			// collection, so they check the pieces present after loading.
			yield return SerializeAndDeserialize();
			Assert.IsEqual(conveyors[0].connectedNodes.Count, 1);
			Assert.IsEqual(conveyors[1].connectedNodes.Count, 2);
			Assert.IsEqual(conveyors[2].connectedNodes.Count, 1);
		
		}

		[UnityTest]
		public IEnumerator SimplePathSeri() {

			var n1 = objectFactory.Create("OverheadConveyorPath", 5, 2).GetComponent<OverheadConveyorCC>();
			var n2 = objectFactory.Create("OverheadConveyorPath", 5, 3).GetComponent<OverheadConveyorCC>();
			var n3 = objectFactory.Create("OverheadConveyorPath", 5, 4).GetComponent<OverheadConveyorCC>();

			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			// One network holds all three pieces, and the path from n1 to n3 lists every piece in
			// order, start and end included, so its length is 3.
			Assert.IsEqual(networkManager.GetNetworks().Count(), 1);
			Assert.IsEqual(networkManager.GetNetwork(n1).Count(), 3);
			var path = networkManager.GetPath(n1, n3);
			Assert.IsNotNull(path, "path");
			Assert.IsEqual(path.Count(), 3);
			Assert.IsEqual(path.ElementAt(0), n1);
			Assert.IsEqual(path.ElementAt(1), n2);
			Assert.IsEqual(path.ElementAt(2), n3);
			RunGeneralConsistencyTests();
			yield return SerializeAndDeserialize();
			// After the round trip the pieces are taken again from the collection, so the path
			// query and the comparisons use the pieces present now.
			n1 = conveyors[0];
			n2 = conveyors[1];
			n3 = conveyors[2];
			Assert.IsEqual(networkManager.GetNetworks().Count(), 1);
			Assert.IsEqual(networkManager.GetNetwork(n1).Count(), 3);
			path = networkManager.GetPath(n1, n3);
			Assert.IsNotNull(path, "path");
			Assert.IsEqual(path.Count(), 3);
			Assert.IsEqual(path.ElementAt(0), n1);
			Assert.IsEqual(path.ElementAt(1), n2);
			Assert.IsEqual(path.ElementAt(2), n3);
		}

		[UnityTest]
		public IEnumerator Intersection() {
			
			var n1 = objectFactory.Create("OverheadConveyorPath", 5, 2).GetComponent<OverheadConveyorCC>();
			var n2 = objectFactory.Create("OverheadConveyorPath", 5, 3).GetComponent<OverheadConveyorCC>();
			var n3 = objectFactory.Create("OverheadConveyorPath", 5, 4).GetComponent<OverheadConveyorCC>();
			// Column x=5 runs from y=2 to y=6, and (3,4) and (4,4) form a side branch that joins
			// the column at (5,4).
			var n4 = objectFactory.Create("OverheadConveyorPath", 5, 5).GetComponent<OverheadConveyorCC>();
			objectFactory.Create("OverheadConveyorPath", 5, 6);
			objectFactory.Create("OverheadConveyorPath", 3, 4);
			objectFactory.Create("OverheadConveyorPath", 4, 4);

			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			Assert.IsEqual(networkManager.GetNetworks().Count(), 1);
			// All seven pieces form one network; the path from (5,2) to (5,5) stays in the column
			// and skips the branch, so it has four entries.
			Assert.IsEqual(networkManager.GetNetwork(n1).Count(), 7);
			var path = networkManager.GetPath(n1, n4);
			Assert.IsNotNull(path, "path");
			Assert.IsEqual(path.Count(), 4);
			Assert.IsEqual(path.ElementAt(0), n1);
			Assert.IsEqual(path.ElementAt(1), n2);
			Assert.IsEqual(path.ElementAt(2), n3);
			Assert.IsEqual(path.ElementAt(3), n4);
		}

		[UnityTest]
		public IEnumerator PathTowardsStart() {
			var n1 = objectFactory.Create("OverheadConveyorPath", 5, 2).GetComponent<OverheadConveyorCC>();
			var n2 = objectFactory.Create("OverheadConveyorPath", 5, 3).GetComponent<OverheadConveyorCC>();
			var n3 = objectFactory.Create("OverheadConveyorPath", 5, 4).GetComponent<OverheadConveyorCC>();
			// (5,4), (5,5), (6,5) and (6,4) form a loop.
			objectFactory.Create("OverheadConveyorPath", 5, 5);
			objectFactory.Create("OverheadConveyorPath", 6, 5);
			objectFactory.Create("OverheadConveyorPath", 6, 4);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			// n2 also touches n1, which is farther from the start than the target.
			var path = networkManager.GetPath(n3, n2);
			Assert.IsNotNull(path, "path");
			// The path holds only the start and the target, two entries, because n2 is next to n3;
			// it must not continue on to n1.
			Assert.IsEqual(path.Count(), 2);
			Assert.IsEqual(path.ElementAt(1), n2);
			// Each piece of the loop is in the network once.
			Assert.IsEqual(networkManager.GetNetwork(n1).Count(), 6);
		}

		[UnityTest]
		public IEnumerator CartIsCreatedSeri() {

			var c1 = objectFactory.Create("OverheadConveyorPath", 5, 2).GetComponent<OverheadConveyorCC>();
			var c2 = objectFactory.Create("OverheadConveyorPath", 5, 3).GetComponent<OverheadConveyorCC>();
			var c3 = objectFactory.Create("OverheadConveyorPath", 5, 4).GetComponent<OverheadConveyorCC>();

			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			RunGeneralConsistencyTests();
			
		    // Three path pieces with no station still yield exactly one cart.
		    Assert.IsEqual(carts.Count(), 1);
			// The id is kept so that, after the round trip, the test can check that the same cart
			// was restored rather than a new one.
			var cartId = carts[0].id;
			Debug.Log("soll id = " + cartId);

			yield return SerializeAndDeserialize();
			// One more frame passes after loading before the cart count and id are checked.
			yield return null;
			Assert.IsEqual(carts.Count(), 1);
			Assert.IsEqual(carts[0].id, cartId);
			RunGeneralConsistencyTests();
			
			Assert.IsEqual(carts.Count(), 1);
		}

		[UnityTest]
		public IEnumerator JobIsCreated() {

			// Stations at (5,2) and (5,6) with three path pieces between them make one network of
			// five pieces that shares a single cart.
			var s1 = objectFactory.Create("OverheadConveyorStation", 5, 2).GetComponent<OverheadConveyorCC>();
			objectFactory.Create("OverheadConveyorPath", 5, 3);
			objectFactory.Create("OverheadConveyorPath", 5, 4);
			objectFactory.Create("OverheadConveyorPath", 5, 5);
			var s2 = objectFactory.Create("OverheadConveyorStation", 5, 6).GetComponent<OverheadConveyorCC>();
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			// Linking happens after the frames here; with no item placed yet, the cart must still
			// have no job two seconds later.
			s1.linkedStations.Add(s2);
			var cartId = carts[0].id;
			Debug.Log("soll id = " + cartId);
			Assert.IsNotNull(s1.Cart, "Cart");
			Assert.IsEqual(s1.Cart, s2.Cart); // Same cart should be attached to the path

			RunGeneralConsistencyTests();
			yield return new WaitForSeconds(2f);
			Assert.IsEqual(carts[0].id, cartId);
			Assert.IsNull(s1.Cart.job);
			
			RunGeneralConsistencyTests();
			// A Log on the source station's cell (5,2) is what gives the cart a job: the job names
			// the log, source s1 and target s2, and starts in GOTO_PICKUP.
			var log = objectFactory.Create("Log", 5, 2);
			// Polls until the job appears and fails with the message Generate Job after 3 seconds.
			yield return new WaitUntilWithTimeout(()=>s1.Cart.job!=null, "Generate Job", 3f);
			Assert.IsEqual(carts[0].id, cartId);
			Assert.IsNotNull(s1.Cart.job, "job");
			Assert.IsEqual(s1.Cart.job.item, log);
			Assert.IsEqual(s1.Cart.job.source, s1);
			Assert.IsEqual(s1.Cart.job.target, s2);
			Assert.IsEqual(s1.Cart.job.state, OverheadConveyorCartJob.State.GOTO_PICKUP);
			
			RunGeneralConsistencyTests();
		}

		[UnityTest]
		public IEnumerator UnreachableStationLeavesItemFree() {
			var s1 = objectFactory.Create("OverheadConveyorStation", 5, 2).GetComponent<OverheadConveyorCC>();
			objectFactory.Create("OverheadConveyorPath", 5, 3);
			// A station on another network: the cart has no path to it.
			var s2 = objectFactory.Create("OverheadConveyorStation", 8, 8).GetComponent<OverheadConveyorCC>();
			// Here the link is added before the frames pass, unlike in JobIsCreated.
			s1.linkedStations.Add(s2);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			var log = objectFactory.Create("Log", 5, 2);
			yield return new WaitForSeconds(2f);
			// The job ends at once, so the log must not stay reserved.
			Assert.IsNull(s1.Cart.job);
			Assert.IsEqual(log.Available(), true);
		}

		[UnityTest]
		public IEnumerator ReloadAfterDropLeavesItemFree() {
			var s1 = objectFactory.Create("OverheadConveyorStation", 5, 2).GetComponent<OverheadConveyorCC>();
			objectFactory.Create("OverheadConveyorPath", 5, 3);
			var s2 = objectFactory.Create("OverheadConveyorStation", 5, 4).GetComponent<OverheadConveyorCC>();
			s1.linkedStations.Add(s2);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			objectFactory.Create("Log", 5, 2);
			// Saved after the drop, while the hook is lifted back.
			yield return new WaitUntilWithTimeout(()=>carts[0].job?.state == OverheadConveyorCartJob.State.LIFT_BACK, "Drop", 20f);
			// The save and load happen mid-job, in the LIFT_BACK state; the test then waits up to
			// 10 seconds for the job to end.
			yield return SerializeAndDeserialize();
			yield return new WaitUntilWithTimeout(()=>carts[0].job==null, "Finish", 10f);
			Assert.IsEqual(Logbert.Available(), true);
		}

		[UnityTest]
		public IEnumerator JobIsCreatedSeri() {

			var s1 = objectFactory.Create("OverheadConveyorStation", 5, 2).GetComponent<OverheadConveyorCC>();
			objectFactory.Create("OverheadConveyorPath", 5, 3);
			objectFactory.Create("OverheadConveyorPath", 5, 4);
			objectFactory.Create("OverheadConveyorPath", 5, 5);
			var s2 = objectFactory.Create("OverheadConveyorStation", 5, 6).GetComponent<OverheadConveyorCC>();
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			// Before linking, the single cart has no job, and linking alone, with two frames
			// passing, must not create one either.
			Assert.IsEqual(carts.Count, 1);
			Assert.IsNull(s1.Cart.job);
			s1.linkedStations.Add(s2);
			yield return null;
			yield return null;
			Assert.IsNull(s1.Cart.job);
			yield return SerializeAndDeserialize();
			yield return null;

			// After loading, the first and fifth pieces created are the two stations, and the link
			// from s1 to s2 must survive, leaving one linked station.
			s1 = conveyors[0];
			s2 = conveyors[4];
			Assert.IsEqual(carts.Count, 1);
			Assert.IsEqual(s1.linkedStations.Count, 1);
			Assert.IsNotNull(s1.Cart, "Cart");
			Assert.IsEqual(s1.Cart, s2.Cart); // Same cart should be attached to the path

			RunGeneralConsistencyTests();
			Assert.IsNull(s1.Cart.job);

			
			var log = objectFactory.Create("Log", 5, 2);
			Assert.IsNotNull(log, "log");
			yield return new WaitUntilWithTimeout(()=>s1.Cart.job!=null, "Generate Job", 3f);
			Assert.IsNotNull(s1.Cart.job, "job");
			Assert.IsEqual(carts.Count, 1);
			Assert.IsNotNull(log, "log");
			Assert.IsNotNull(s1.Cart.job.item, "item");
			Assert.IsEqual(s1.Cart.job.item, log);
			Assert.IsEqual(s1.Cart.job.source, s1);
			Assert.IsEqual(s1.Cart.job.target, s2);
			Assert.IsEqual(s1.Cart.job.state, OverheadConveyorCartJob.State.GOTO_PICKUP);
			
			RunGeneralConsistencyTests();
			// A second round trip while the job is in GOTO_PICKUP must keep the job with the same
			// source and target.
			yield return SerializeAndDeserialize();
			yield return null;

			s1 = conveyors[0];
			s2 = conveyors[4];
			Assert.IsEqual(carts.Count, 1);
			Assert.IsNotNull(s1.Cart.job, "job");
			Assert.IsEqual(s1.Cart.job.source, s1);
			Assert.IsEqual(s1.Cart.job.target, s2);
		}

		[UnityTest]
		public IEnumerator CartTransportsStuff() {

			var s1 = objectFactory.Create("OverheadConveyorStation", 5, 2).GetComponent<OverheadConveyorCC>();
			objectFactory.Create("OverheadConveyorPath", 5, 3);
			objectFactory.Create("OverheadConveyorPath", 5, 4);
			objectFactory.Create("OverheadConveyorPath", 5, 5);
			var s2 = objectFactory.Create("OverheadConveyorStation", 5, 6).GetComponent<OverheadConveyorCC>();
			s1.linkedStations.Add(s2);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			// The cart is placed at world x 5, z 4 before the log appears, so the waits below
			// follow it from there to s1 and then on to s2.
			carts[0].transform.position = new Vector3(5f, 0f, 4f);
			var log = objectFactory.Create("Log", 5, 2);
			Assert.IsEqual(log.Available(), true);
			
			yield return new WaitForSeconds(2f);
			Assert.IsNotNull(s1.Cart.job, "job");
			// Once the job exists the log reports that it is not available, and it stays so until
			// the job ends at s2.
			Assert.IsEqual(log.Available(), false);
			RunGeneralConsistencyTests();
			
			// while job exists
			// but not reached the target,
			// it should be progressing
			yield return new WaitUntilWithTimeout(()=>ExtGeometry.Dist2(carts[0].transform.position, s1.transform.position)<.5f, "MoveToPickup", 10f);
			RunGeneralConsistencyTests();
			yield return new WaitUntilWithTimeout(()=>ExtGeometry.Dist2(carts[0].transform.position, s2.transform.position)<.5f, "MoveToDropoff", 10f);
			Assert.IsEqual(log.Available(), false);
			RunGeneralConsistencyTests();
			// after it arrives
			yield return new WaitUntilWithTimeout(()=>carts[0].job==null, "Finish", 10f);
			RunGeneralConsistencyTests();
			// At the end the log must be on s2's tile and available again.
			Assert.IsEqual(tileManager.Get(log), s2.tile);
			Assert.IsEqual(log.Available(), true);
		}

		[UnityTest]
		public IEnumerator CartTransportsStuffSeri() {

			var s1 = objectFactory.Create("OverheadConveyorStation", 5, 2).GetComponent<OverheadConveyorCC>();
			objectFactory.Create("OverheadConveyorPath", 5, 3);
			objectFactory.Create("OverheadConveyorPath", 5, 4);
			objectFactory.Create("OverheadConveyorPath", 5, 5);
			var s2 = objectFactory.Create("OverheadConveyorStation", 5, 6).GetComponent<OverheadConveyorCC>();
			// The link is set through the collection: conveyors[0] is s1 and conveyors[4] is s2,
			// the first and fifth pieces created.
			conveyors[0].linkedStations.Add(conveyors[4]);
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			yield return null;
			carts[0].transform.position = new Vector3(5f, 0f, 4f);
			objectFactory.Create("Log", 5, 2);
			Assert.IsEqual(Logbert.Available(), true);
			
			yield return new WaitForSeconds(2f);
			// Round trips happen at every stage: after the job starts, at the pickup, at the
			// dropoff and after the job ends. Each time the checks use conveyors[0] and
			// conveyors[4] read anew from the collection.
			yield return SerializeAndDeserialize();
			
			Assert.IsNotNull(conveyors[0].Cart.job, "conveyors.Cart.job");
			Assert.IsEqual(Logbert.Available(), false);
			RunGeneralConsistencyTests();
			
			// while job exists
			// but not reached the target,
			// it should be progressing
			yield return new WaitUntilWithTimeout(()=>ExtGeometry.Dist2(carts[0].transform.position, conveyors[0].transform.position)<.5f, "MoveToPickup", 10f);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			yield return new WaitUntilWithTimeout(()=>ExtGeometry.Dist2(carts[0].transform.position, conveyors[4].transform.position)<.5f, "MoveToDropoff", 10f);
			yield return SerializeAndDeserialize();
			Assert.IsEqual(Logbert.Available(), false);
			RunGeneralConsistencyTests();
			// after it arrives
			yield return new WaitUntilWithTimeout(()=>carts[0].job==null, "Finish", 10f);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.IsEqual(tileManager.Get(Logbert), conveyors[4].tile);
			Assert.IsEqual(Logbert.Available(), true);
		}
	}
}
