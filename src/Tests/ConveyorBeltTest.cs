/*
 * Exercises straight conveyor belts placed by objectFactory on a tile map, as Unity coroutine
 * tests. Each test places belts in a column at x 5 and yields a frame so the belts can set up and
 * link to their neighbours. It then checks the nextBelt and previousBelt chain, the
 * CouldMoveAnItemForward, CanTransport and CanProvide flags, and where a log ends up. Tests ending
 * in Seri repeat a scenario with SerializeAndDeserialize calls in between. After each round trip
 * they fetch the belts again from the tiles or the scene rather than reusing references taken
 * before it.
 */
using Tests;
using System.Collections;
using UnityEngine;
using System.Linq;
using System;
using Zenject;
using ModestTree;
using UnityEngine.TestTools;

namespace Tests {
	/// <summary>
	/// Uses objectFactory, tileManager, the Tile fields, Logbert, SerializeAndDeserialize and
	/// RunGeneralConsistencyTests from its base.
	/// </summary>
	public class ConveyorBeltTest : AbstractMapBasedTest {

		public ConveyorBeltTest() {
		}







		[UnityTest]
		public IEnumerator OneBelt() {
			var cgo1 = objectFactory.Create("conveyorBeltStraight",5, 5);
			var c1 = cgo1.GetComponent<ConveyorBeltCC>();
            // One frame lets the new belt finish its setup before its fields are read.
            yield return null;
            // A lone belt has no neighbour on either side, so it links to nothing, and while empty
            // it can neither move, transport nor provide anything.
            Assert.That(c1.nextBelt == null);
			Assert.That(c1.previousBelt == null);
			Assert.That(c1.tile == Tile55);
			Assert.That(c1.objectOnBelt == null);
			Assert.That(!c1.CouldMoveAnItemForward());
			Assert.That(!c1.CanTransport());
			Assert.That(!c1.CanProvide());

			// The assertions below expect this log, created on the belt's own tile, to be Logbert.
			objectFactory.Create("Log",5,5);

			yield return null;
			RunGeneralConsistencyTests();
			Assert.That(c1.objectOnBelt == Logbert);
			Assert.That(!c1.CouldMoveAnItemForward());
			Assert.That(!c1.CanTransport());
			// With no next belt the log has nowhere to go, so the belt offers it as available
			// instead of transporting it, while its tile is marked unavailable.
			Assert.That(c1.CanProvide());
			Assert.That(Logbert.Available());
			Assert.That(c1.objectRegisteredToTile);
			Assert.That(!Tile55.Available());

			// Three seconds later nothing has changed: an end belt keeps its item, and tileManager
			// still places the log on Tile55.
			yield return new WaitForSeconds(3f);
			RunGeneralConsistencyTests();
			Assert.That(c1.objectOnBelt == Logbert);
			Assert.That(!c1.CouldMoveAnItemForward());
			Assert.That(!c1.CanTransport());
			Assert.That(c1.CanProvide());
			Assert.That(Logbert.Available());
			Assert.That(c1.objectRegisteredToTile);
			Assert.That(!Tile55.Available());
			Assert.That(tileManager.Get(Logbert) == Tile55);
		}

		[UnityTest]
		public IEnumerator OneBeltSeri() {
			var cgo1 = objectFactory.Create("conveyorBeltStraight",5, 5);
			var c1 = cgo1.GetComponent<ConveyorBeltCC>();
			yield return null;
			objectFactory.Create("Log",5 ,5);

			yield return null;
			yield return SerializeAndDeserialize();
			yield return null;
			RunGeneralConsistencyTests();

			// The single belt is found again in the scene, since c1 still points at the belt from
			// before the round trip.
			c1 = GameObject.FindObjectOfType<ConveyorBeltCC>();

			Assert.That(c1.objectOnBelt == Logbert);
			Assert.That(!c1.CouldMoveAnItemForward());
			Assert.That(!c1.CanTransport());
			Assert.That(c1.CanProvide());
			Assert.That(Logbert.Available());
			Assert.That(c1.objectRegisteredToTile);
			Assert.That(!Tile55.Available());
			Assert.That(tileManager.Get(Logbert) == Tile55);
		}

		[UnityTest]
		public IEnumerator ThreeBeltSetup() {

			// Belts at y 3, 4 and 5 form a chain running toward higher y, so after a frame c1
			// leads to c2 and c2 leads to c3.
			var cgo1 = objectFactory.Create("conveyorBeltStraight",5, 3);
			var cgo2 = objectFactory.Create("conveyorBeltStraight",5, 4);
			var cgo3 = objectFactory.Create("conveyorBeltStraight",5, 5);
			var c1 = cgo1.GetComponent<ConveyorBeltCC>();
			var c2 = cgo2.GetComponent<ConveyorBeltCC>();
			var c3 = cgo3.GetComponent<ConveyorBeltCC>();
			yield return null;

			Assert.That(c1.nextBelt == c2);
			Assert.That(c1.previousBelt == null);
			Assert.That(c2.nextBelt == c3);
			Assert.That(c2.previousBelt == c1);
			Assert.That(c3.nextBelt == null);
			Assert.That(c3.previousBelt == c2);
			// Only the two belts with a successor could move an item forward, and none of them
			// transports or provides while empty.
			Assert.That(c1.CouldMoveAnItemForward());
			Assert.That(c2.CouldMoveAnItemForward());
			Assert.That(!c3.CouldMoveAnItemForward());
			Assert.That(!c1.CanTransport());
			Assert.That(!c2.CanTransport());
			Assert.That(!c3.CanTransport());
			Assert.That(!c1.CanProvide());
			Assert.That(!c2.CanProvide());
			Assert.That(!c3.CanProvide());
		}

		[UnityTest]
		public IEnumerator ThreeBeltSetupSeri() {

			var cgo1 = objectFactory.Create("conveyorBeltStraight",5, 3);
			var cgo2 = objectFactory.Create("conveyorBeltStraight",5, 4);
			var cgo3 = objectFactory.Create("conveyorBeltStraight",5, 5);
			var c1 = cgo1.GetComponent<ConveyorBeltCC>();
			var c2 = cgo2.GetComponent<ConveyorBeltCC>();
			var c3 = cgo3.GetComponent<ConveyorBeltCC>();
			yield return null;
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			// The belts are read back as the first object on each tile, so this expects a belt to
			// be stuffOnTile[0] on 5,3, 5,4 and 5,5 after reloading.
			c1 = Tile53.stuffOnTile[0].GetComponent<ConveyorBeltCC>();
			c2 = Tile54.stuffOnTile[0].GetComponent<ConveyorBeltCC>();
			c3 = Tile55.stuffOnTile[0].GetComponent<ConveyorBeltCC>();
			Assert.That(c1 != null);
			Assert.That(c2 != null);
			Assert.That(c3 != null);


			Assert.That(c1.nextBelt == c2);
			Assert.That(c1.previousBelt == null);
			Assert.That(c2.nextBelt == c3);
			Assert.That(c2.previousBelt == c1);
			Assert.That(c3.nextBelt == null);
			Assert.That(c3.previousBelt == c2);
			Assert.That(c1.CouldMoveAnItemForward());
			Assert.That(c2.CouldMoveAnItemForward());
			Assert.That(!c3.CouldMoveAnItemForward());
			Assert.That(!c1.CanTransport());
			Assert.That(!c2.CanTransport());
			Assert.That(!c3.CanTransport());
			Assert.That(!c1.CanProvide());
			Assert.That(!c2.CanProvide());
			Assert.That(!c3.CanProvide());
		}

		[UnityTest]
		public IEnumerator ThreeBeltFunction() {
			var cgo1 = objectFactory.Create("conveyorBeltStraight",5, 3);
			var cgo2 = objectFactory.Create("conveyorBeltStraight",5, 4);
			var cgo3 = objectFactory.Create("conveyorBeltStraight",5, 5);
			var c1 = cgo1.GetComponent<ConveyorBeltCC>();
			var c2 = cgo2.GetComponent<ConveyorBeltCC>();
			var c3 = cgo3.GetComponent<ConveyorBeltCC>();

			yield return null;
			// The log is put on the first belt, so it has two belts to travel.
			objectFactory.Create("Log", 5, 3);
			yield return null;

			RunGeneralConsistencyTests();
			Assert.That(c1.CouldMoveAnItemForward());
			// While it carries the log, the first belt transports instead of providing. The log is
			// unavailable, and both 5,3 and 5,4 are marked unavailable.
			Assert.That(c1.CanTransport());
			Assert.That(!c1.CanProvide());
			Assert.That(!Logbert.Available());
			Assert.That(c1.objectOnBelt != null);
			Assert.That(!Tile53.Available());
			Assert.That(!Tile54.Available());
			// Five seconds is the time allowed for the log to cross both belts. It must end on
			// 5,5, available again and listed only in Tile55's items.
			yield return new WaitForSeconds(5f);
			RunGeneralConsistencyTests();
			Assert.That(tileManager.Get(Logbert) == Tile55);
			Assert.That(Logbert.Available());
			Assert.That(Tile55.itemsOnTile.Contains(Logbert));
			Assert.That(!Tile54.itemsOnTile.Contains(Logbert));
			Assert.That(!Tile53.itemsOnTile.Contains(Logbert));
		}

		[UnityTest]
		public IEnumerator ThreeBeltFunctionSeri() {

			var cgo1 = objectFactory.Create("conveyorBeltStraight",5, 3);
			 // Only the first belt is kept as a variable, because the test reaches belts through
			 // Tile53 after each reload anyway.
			 objectFactory.Create("conveyorBeltStraight",5, 4);
			 objectFactory.Create("conveyorBeltStraight",5, 5);

			var c1 = cgo1.GetComponent<ConveyorBeltCC>();
			yield return null;
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			yield return null;
			objectFactory.Create("Log", 5, 3);
			yield return null;
			// A second round trip with the log just placed checks that the carried item and the
			// blocked tiles survive serialization.
			yield return SerializeAndDeserialize();
			c1 = Tile53.stuffOnTile[0].GetComponent<ConveyorBeltCC>();
			RunGeneralConsistencyTests();
			yield return null;


			Assert.That(c1.CouldMoveAnItemForward());
			Assert.That(c1.CanTransport());
			Assert.That(!c1.CanProvide());
			Assert.That(!Logbert.Available());
			Assert.That(c1.objectOnBelt != null);
			Assert.That(!Tile53.Available());
			Assert.That(!Tile54.Available());
			// After half a second the log is still expected on the first belt, so this round trip
			// happens while the log is being moved.
			yield return new WaitForSeconds(0.5f);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			c1 = Tile53.stuffOnTile[0].GetComponent<ConveyorBeltCC>();


			Assert.That(c1.CouldMoveAnItemForward());
			Assert.That(c1.CanTransport());
			Assert.That(!c1.CanProvide());
			Assert.That(!Logbert.Available());
			Assert.That(c1.objectOnBelt != null);
			Assert.That(!Tile53.Available());
			Assert.That(!Tile54.Available());
			// Together with the earlier half second, this gives the log four and a half seconds to
			// reach the end belt.
			yield return new WaitForSeconds(4f);
			RunGeneralConsistencyTests();
			Assert.That(tileManager.Get(Logbert) == Tile55);
			Assert.That(Logbert.Available());
			Assert.That(Tile55.itemsOnTile.Contains(Logbert));
			Assert.That(!Tile54.itemsOnTile.Contains(Logbert));
			Assert.That(!Tile53.itemsOnTile.Contains(Logbert));
			// A final round trip checks that the delivered state on Tile55 survives a reload.
			yield return SerializeAndDeserialize();
			yield return null;
			RunGeneralConsistencyTests();
			Assert.That(tileManager.Get(Logbert) == Tile55);
			Assert.That(Logbert.Available());
			Assert.That(Tile55.itemsOnTile.Contains(Logbert));
			Assert.That(!Tile54.itemsOnTile.Contains(Logbert));
			Assert.That(!Tile53.itemsOnTile.Contains(Logbert));
		}

	}
}
