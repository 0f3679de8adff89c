/*
 * Exercises the inserter component on a map built by the base test. Each test creates inserters,
 * logs and conveyor belts through the object factory at tile coordinates. It then lets a frame,
 * fixed seconds or a WaitUntilWithTimeout pass, and asserts on the inserter's pick-up target,
 * carried object and mode, and on whether objects and tiles are available.
 * RunGeneralConsistencyTests is called between steps. The save-and-load variant repeats the same
 * checks after SerializeAndDeserialize round trips.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ModestTree;
using UnityEngine;
using UnityEngine.TestTools;



namespace Tests
{
	public class InserterTest : AbstractMapBasedTest {

		public InserterTest() : base() {
		}

		[UnityTest]
		public IEnumerator BasicSetup() {
			// An unrotated inserter at (5,5) is expected, after one frame, to read from the tile
			// below it, (5,4), and write to the tile above it, (5,6); the other tests place logs
			// and targets using this layout.
			GameObject inserter_go = objectFactory.Create ("inserter", 5f, 5f);
			InserterCC inserter_comp = inserter_go.GetComponent<InserterCC>();
			Assert.That (inserter_comp != null);

			yield return null; // let it initialize

			RunGeneralConsistencyTests ();

			Assert.That (inserter_comp.InputTile.x == 5);
			Assert.That (inserter_comp.InputTile.y == 4);
			Assert.That (inserter_comp.OutputTile.x == 5);
			Assert.That (inserter_comp.OutputTile.y == 6);


			// With nothing on the input tile, the inserter stays idle with no pick-up target and
			// nothing carried.
			Assert.That (inserter_comp.toPickUp == null);
			Assert.That (inserter_comp.transporting == null);
			Assert.That (inserter_comp.mode == InserterCC.Mode.Idle);


		}

		[UnityTest]
		public IEnumerator OneThing() {
			GameObject inserter_go = objectFactory.Create ("inserter", 5f, 5f);
			InserterCC inserter_comp = inserter_go.GetComponent<InserterCC>();

			GameObject log_go = objectFactory.Create ("Log", 5f, 4f);
			Tile targettile = tileManager.Get (5, 6);
			// The target tile starts available; the later checks follow it becoming unavailable
			// while the log is on its way and available again once it is delivered.
			Assert.That (targettile.Available ());

			yield return null;

			// One frame is enough for the inserter to choose the log on (5,4) as its target, which
			// makes the log unavailable to anything else.
			Assert.That(inserter_comp.toPickUp == log_go);
			Assert.That(!log_go.Available());

			yield return new WaitForSeconds (1.0f);

			RunGeneralConsistencyTests ();

			Assert.That(!targettile.Available());

			yield return new WaitForSeconds (3.0f);

			RunGeneralConsistencyTests ();

			// After about four seconds in total the delivery is finished: the log lies on (5,6),
			// is available again and the inserter is idle.
			Assert.That(inserter_comp.transporting == null);
			Assert.That (targettile.itemsOnTile.Contains (log_go));
            Assert.That(log_go.Available());
            Assert.That(inserter_comp.mode == InserterCC.Mode.Idle);
            Assert.That(targettile.Available());
		}

		[UnityTest]
		public IEnumerator ThreeThings() {
			// Chains three inserters, each taking from y-1 and putting on y+1: the log at (5,2)
			// goes to (5,4) by the first, to (5,6) by the second and to (5,8) by the third, all
			// within ten seconds.
			objectFactory.Create ("inserter", 5f, 3f);
			objectFactory.Create ("inserter", 5f, 5f);
			objectFactory.Create ("inserter", 5f, 7f);

			GameObject log_go = objectFactory.Create ("Log", 5f, 2f);
			Tile targettile = tileManager.Get (5, 8);

			yield return new WaitForSeconds (10.0f);

			RunGeneralConsistencyTests ();

			Assert.That (targettile.itemsOnTile.Contains (log_go));
			Assert.That(log_go.Available());
		}

		[UnityTest]
		public IEnumerator TwoInputs() {
			GameObject inserter_go = objectFactory.Create ("inserter", 5f, 5f);
			InserterCC inserter_comp = inserter_go.GetComponent<InserterCC>();

			GameObject log_go1 = objectFactory.Create ("Log", 5f, 4f);

			yield return new WaitForSeconds (1.0f);

			RunGeneralConsistencyTests ();

			// The second log goes on the same input tile one second after the first, while the
			// inserter is still busy with the first one.
			GameObject log_go2 = objectFactory.Create ("Log", 5f, 4f);
			Tile targettile = tileManager.Get (5, 6);

			yield return new WaitForSeconds (5.0f);

			RunGeneralConsistencyTests ();

			// Five seconds later the first log has been delivered and the second is being carried
			// toward the inserter's center, so it sits within 0.5 units of the inserter.
			Assert.That (targettile.itemsOnTile.Contains (log_go1));
			Assert.That(log_go1.Available());
			Assert.That(inserter_comp.mode == InserterCC.Mode.TransportToCenter);
			Assert.That(inserter_comp.transporting == log_go2);
			Assert.That(!log_go2.Available());
			Assert.That((log_go2.transform.position - inserter_go.transform.position).magnitude < 0.5f);
		}


		[UnityTest]
		public IEnumerator OneThingSeri() {
			GameObject inserter_go = objectFactory.Create ("inserter", 5f, 5f);
			InserterCC inserter_comp = inserter_go.GetComponent<InserterCC>();

			GameObject log_go = objectFactory.Create ("Log", 5f, 4f);
			Tile targettile = tileManager.Get (5, 6);

            inserter_comp = UnityEngine.Object.FindObjectOfType<InserterCC>();
            Assert.That(Tile55.Available());

			// The state is saved and loaded before the first frame, after the pick-up target is
			// chosen, while the log is in transit and after delivery, and each time the same facts
			// must still hold.
			yield return SerializeAndDeserialize();

            RunGeneralConsistencyTests();

            // inserter_comp is fetched again after each round trip so the assertions read the
            // component found in the scene afterwards instead of the reference obtained before
            // loading.
            inserter_comp = UnityEngine.Object.FindObjectOfType<InserterCC>();
            Assert.That(Tile55.Available());
            
            yield return null;
			Assert.That(inserter_comp.toPickUp == Logbert);
			
            Assert.That(!Logbert.Available());

			yield return SerializeAndDeserialize();

            RunGeneralConsistencyTests();

            inserter_comp = UnityEngine.Object.FindObjectOfType<InserterCC>();
            Assert.That(inserter_comp.toPickUp == Logbert);
            Assert.That(!Logbert.Available());

            yield return new WaitForSeconds (1.0f);

			Assert.That(!Tile56.Available());

			yield return SerializeAndDeserialize();

            RunGeneralConsistencyTests();

            inserter_comp = UnityEngine.Object.FindObjectOfType<InserterCC>();
            Assert.That(!Tile56.Available());

			// Instead of a fixed delay, waits for the inserter to return to Idle, with a
			// ten-second limit.
			yield return new WaitUntilWithTimeout(()=>{
				return inserter_comp.mode == InserterCC.Mode.Idle;
            },"Idle", 10.0f);

			Assert.That(inserter_comp.transporting == null);
			Assert.That (Tile56.itemsOnTile.Contains (Logbert));
            Assert.That(Logbert.Available());
            Assert.That(inserter_comp.mode == InserterCC.Mode.Idle);
            Assert.That(Tile56.Available());

			yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            
            inserter_comp = UnityEngine.Object.FindObjectOfType<InserterCC>();

			Assert.That(inserter_comp.transporting == null);
			Assert.That (Tile56.itemsOnTile.Contains (Logbert));
            Assert.That(Logbert.Available());
            Assert.That(inserter_comp.mode == InserterCC.Mode.Idle);
            Assert.That(Tile56.Available());

		}


		[UnityTest]
		public IEnumerator InsertersGetStuffFromMovingBelt() {
			// The 90-degree rotation turns the inserter so that it reads from (4,5), the belt tile
			// beside it, instead of (5,4).
			GameObject inserter_go = objectFactory.Create ("inserter", 5f, 5f, null, 0f, 90.0f);

			// Belts at (4,3), (4,4), (4,5) and (4,6) form a line and the log starts on (4,3), so
			// it has to travel along the belt before the inserter can take it.
			objectFactory.Create ("conveyorBeltStraight", 4f, 3f);
			objectFactory.Create ("log", 4f, 3f);
			objectFactory.Create ("conveyorBeltStraight", 4f, 4f);
			objectFactory.Create ("conveyorBeltStraight", 4f, 6f);

			ConveyorBeltCC conv = objectFactory.Create ("conveyorBeltStraight", 4f, 5f).GetComponent<ConveyorBeltCC> ();
			InserterCC ins = inserter_go.GetComponent<InserterCC>();

            yield return null;

            Assert.IsEqual(ins.InputTile,tileManager.Get(4,5));

			RunGeneralConsistencyTests ();

			// After a second frame the inserter has seen the belt under its input tile and added
			// itself to the belt's reservingInserters, and the belt reports that it cannot
			// transport.
			yield return null; // one frame to discover the conveyor belt underneath so that it reserves

			Assert.That(conv.reservingInserters.Contains(ins));
            Assert.That(!conv.CanTransport());

            RunGeneralConsistencyTests ();

			yield return new WaitUntilWithTimeout (() => {
				return ins.transporting != null;
			},"Transport", 10.0f);

			// Once the inserter carries something its reservation is gone, yet the belt still
			// cannot transport until a log is placed on (4,5), after which CanTransport is true.
			Assert.That(!conv.reservingInserters.Contains(ins));
            Assert.That(!conv.CanTransport());
            
            RunGeneralConsistencyTests ();

            Assert.That(!conv.CanTransport());
    		objectFactory.Create ("log", 4f, 5f);
            Assert.That(conv.CanTransport());


			yield return new WaitUntilWithTimeout (() => {
				return ins.transporting == null;
			},"Transport", 10.0f);

		}


		[UnityTest]
		public IEnumerator InsertersUnreservesCorrectly() {
			objectFactory.Create ("conveyorBeltStraight", 4f, 3f);
			objectFactory.Create ("conveyorBeltStraight", 4f, 4f);
            // This log sits on (6,5), the output tile of the rotated inserter at (5,5), while l1
            // and l2 start on the belt.
            objectFactory.Create ("log", 6f, 5f);
			GameObject l1 = objectFactory.Create ("log", 4f, 3f);
			GameObject l2 = objectFactory.Create ("log", 4f, 4f);
			objectFactory.Create ("conveyorBeltStraight", 4f, 6f);

			ConveyorBeltCC conv = objectFactory.Create ("conveyorBeltStraight", 4f, 5f).GetComponent<ConveyorBeltCC> ();
			// The belt has no reservations before the inserter exists; one frame after it is
			// created, exactly one reservation is expected.
			Assert.IsEqual (conv.reservingInserters.Count, 0);

			GameObject inserter_go = objectFactory.Create ("inserter", 5f, 5f, null, 0f, 90.0f);
			InserterCC ins = inserter_go.GetComponent<InserterCC>();

			yield return null;

			Assert.IsEqual(conv.reservingInserters.Count, 1);

			RunGeneralConsistencyTests ();

			yield return new WaitUntilWithTimeout (() => {
				return ins.transporting != null;
			},"Transport", 10.0f);

			RunGeneralConsistencyTests ();

			// After the pick-up the reservation count must drop back to zero and stay there while
			// l2 is carried.
			Assert.IsEqual(conv.reservingInserters.Count, 0);

			yield return new WaitUntilWithTimeout (() => {
				// The test treats tile (x,y) as world position (x,0,y): l2 must come within 0.30
				// units of the inserter at (5,0,5), and later l1 must reach belt tile (4,6).
				return (l2.transform.position - new Vector3(5f,0f,5f)).magnitude < 0.30;
			}, "Transport 2", 10.0f);

			Assert.IsEqual(conv.reservingInserters.Count, 0);

			RunGeneralConsistencyTests ();

			yield return new WaitUntilWithTimeout (() => {
				return (l1.transform.position - new Vector3(4f,0f,6f)).magnitude < 0.30;
			}, "Transport l1", 10.0f);

		}
	}
}
