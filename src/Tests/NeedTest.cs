/*
 * Play-mode tests that drive the actor Lef through each need. Each test forces a need's
 * fulfillment to zero so the need turns critical. It then waits for the matching action to be
 * generated and to finish, checking reservations, tile contents and fulfillment along the way.
 * Each Seri variant repeats a scenario with SerializeAndDeserialize round trips between the
 * stages, so reserved items, queued actions and need state must survive saving and loading. The
 * injected house and social building collections let the tests count free and reserved slots.
 */
using System.Collections;
using System.Linq;
using Actions;
using ModestTree;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;


namespace Tests {
	public class NeedTest : AbstractMapBasedTest {
		/// <summary>
		/// Every house component in the container; the housing tests expect exactly one, the house
		/// created on tile 5,5, and read its availability and free state.
		/// </summary>
		[Inject] private ReactiveCollection<HouseCC>       houseCollection;
		/// <summary>
		/// Social buildings used by the socializing tests; seats are summed over all of them, so
		/// one reservation shows up as a drop of one in available seats.
		/// </summary>
		[Inject] private ReactiveCollection<SocialBuildingCC> socialBuildings;

		/// <summary>
		/// Each need property looks the need up by name on every access, so after a serialization
		/// round trip it reads the need of the Lef present at that time rather than a cached
		/// object.
		/// </summary>
		private Need foodneed {
			get {
				return Lef.needCollection.Get("Food");
			}
		}

		private Need drinkneed {
			get {
				return Lef.needCollection.Get("Drink");
			}
		}

		private Need sleepneed {
			get {
				return Lef.needCollection.Get("Sleep");
			}
		}

		private Need housingneed {
			get {
				return Lef.needCollection.Get("Housing");
			}
		}

		private Need socialneed {
			get {
				return Lef.needCollection.Get("Social");
			}
		}

		[UnityTest]
		public IEnumerator ActorEats() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			var food = objectFactory.Create("HarvestedBerries", 5, 5);
			Assert.That(foodneed != null);
			// Zero fulfillment is what makes the need critical, which is the trigger for the Eat
			// action asserted below.
			foodneed.fulfillment = 0;
			Assert.That(foodneed.IsCritical);
			yield return WaitForTaskGeneration(Lef);
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Eat>() != null);
			// The generated Eat action has reserved the berries while they still lie on the tile,
			// so they are unavailable yet the tile still holds one item.
			Assert.That(!food.Available());
			Assert.That(Tile55.itemsOnTile.Count == 1);
			yield return WaitForTaskCompletion<Eat>(Lef, 10.0f);
			RunGeneralConsistencyTests();
			Assert.That(Tile55.itemsOnTile.Count == 0);
			// Unity's overloaded equality makes a destroyed GameObject compare equal to null, so
			// this checks that the berries were consumed and not merely moved.
			Assert.That(food == null);
			Assert.That(!foodneed.IsCritical);
			Assert.That(foodneed.fulfillment > 0);
		}

		[UnityTest]
		public IEnumerator ActorEatsSeri() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			objectFactory.Create("HarvestedBerries", 5, 5);
			// The berries are taken from tagRepo rather than from Create's return; the final check
			// expects that list to be empty once they are eaten, so they are its only entry.
			var food = tagRepo.Items[0];
			foodneed.fulfillment = 0;
			Assert.That(food.Available());
			Assert.That(foodneed != null);
			Assert.That(foodneed.IsCritical);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			// Re-read after every round trip so that the availability checks target the object
			// that exists after loading.
			food = tagRepo.Items[0];
			Assert.That(food.Available());
			Assert.That(foodneed != null);
			Assert.That(foodneed.IsCritical);
			Assert.That(Tile55.itemsOnTile.Count == 1);
			yield return WaitForTaskGeneration(Lef);
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Eat>() != null);
			Assert.That(LefAction<Eat>().food != null);
			// The reservation made at task generation must hold both as the Eat action's food
			// reference and as the berries being unavailable, before and after the next round
			// trip.
			Assert.That(!food.Available());
			Assert.That(Tile55.itemsOnTile.Count == 1);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			food = tagRepo.Items[0];
			Assert.That(LefAction<Eat>() != null);
			Assert.That(LefAction<Eat>().food != null);
			Assert.That(!food.Available());
			Assert.That(Tile55.itemsOnTile.Count == 1);
			yield return WaitForTaskCompletion<Eat>(Lef, 10.0f);
			RunGeneralConsistencyTests();
			Assert.That(Tile55.itemsOnTile.Count == 0);
			// Relies again on Unity's null equality for destroyed objects; food was last re-read
			// just before the final wait.
			Assert.That(food == null);
			Assert.That(!foodneed.IsCritical);
			Assert.That(foodneed.fulfillment > 0);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.That(tagRepo.Items.Count == 0);
			Assert.That(Tile55.itemsOnTile.Count == 0);
			Assert.That(!foodneed.IsCritical);
			Assert.That(foodneed.fulfillment > 0);
		}

		[UnityTest]
		public IEnumerator ActorDrinks() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			// Same flow as eating, with a water bucket and the Drink action: the bucket is
			// reserved, then consumed and destroyed.
			var drink = objectFactory.Create("WaterBucket", 5, 5);
			Assert.That(drinkneed != null);
			drinkneed.fulfillment = 0;
			Assert.That(drinkneed.IsCritical);
			yield return WaitForTaskGeneration(Lef);
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Drink>() != null);
			Assert.That(!drink.Available());
			Assert.That(Tile55.itemsOnTile.Count == 1);
			yield return WaitForTaskCompletion<Drink>(Lef, 10.0f);
			RunGeneralConsistencyTests();
			Assert.That(Tile55.itemsOnTile.Count == 0);
			Assert.That(drink == null);
			Assert.That(!drinkneed.IsCritical);
			Assert.That(drinkneed.fulfillment > 0);
		}

		[UnityTest]
		public IEnumerator ActorDrinksSeri() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			objectFactory.Create("WaterBucket", 5, 5);
			var drink = tagRepo.Items[0];
			drinkneed.fulfillment = 0;
			Assert.That(drink.Available());
			Assert.That(drinkneed != null);
			Assert.That(drinkneed.IsCritical);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			drink = tagRepo.Items[0];
			Assert.That(drink.Available());
			Assert.That(drinkneed != null);
			Assert.That(drinkneed.IsCritical);
			Assert.That(Tile55.itemsOnTile.Count == 1);
			yield return WaitForTaskGeneration(Lef);
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Drink>() != null);
			Assert.That(LefAction<Drink>().drink != null);
			Assert.That(!drink.Available());
			Assert.That(Tile55.itemsOnTile.Count == 1);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			drink = tagRepo.Items[0];
			Assert.That(LefAction<Drink>() != null);
			Assert.That(LefAction<Drink>().drink != null);
			Assert.That(!drink.Available());
			Assert.That(Tile55.itemsOnTile.Count == 1);
			yield return WaitForTaskCompletion<Drink>(Lef, 10.0f);
			RunGeneralConsistencyTests();
			Assert.That(Tile55.itemsOnTile.Count == 0);
			Assert.That(drink == null);
			Assert.That(!drinkneed.IsCritical);
			Assert.That(drinkneed.fulfillment > 0);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.That(tagRepo.Items.Count == 0);
			Assert.That(Tile55.itemsOnTile.Count == 0);
			Assert.That(!drinkneed.IsCritical);
			Assert.That(drinkneed.fulfillment > 0);
		}

		[UnityTest]
		public IEnumerator ActorSleeps() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			Assert.That(sleepneed != null);
			sleepneed.fulfillment = 0;
			Assert.That(sleepneed.IsCritical);
			Assert.That(!Lef.Sleeping);
			yield return WaitForTaskGeneration(Lef);
			RunGeneralConsistencyTests();
			// Sleeping is queued as two actions, a Goto followed by a Sleep; neither has set the
			// Sleeping flag yet.
			Assert.That(LefAction<Goto>() != null);
			Assert.That(LefAction<Sleep>() != null);
			Assert.That(!Lef.Sleeping);
			yield return WaitForTaskCompletion<Goto>(Lef, 10.0f);
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Sleep>() != null);
			// Sleep takes effect a frame after Goto completes, so the test yields a single frame
			// before expecting Lef to be asleep.
			yield return null;
			Assert.That(Lef.Sleeping);
		}

		[UnityTest]
		public IEnumerator ActorSleepsSeri() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			sleepneed.fulfillment = 0;
			yield return WaitForTaskGeneration(Lef);
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Goto>() != null);
			Assert.That(LefAction<Sleep>() != null);
			Assert.That(!Lef.Sleeping);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Goto>() != null);
			Assert.That(LefAction<Sleep>() != null);
			Assert.That(!Lef.Sleeping);
			yield return WaitForTaskCompletion<Goto>(Lef, 10.0f);
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Sleep>() != null);
			yield return null;
			RunGeneralConsistencyTests();
			Assert.That(Lef.Sleeping);
			// A round trip while asleep must restore both the running Sleep action and the
			// Sleeping flag.
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Sleep>() != null);
			Assert.That(Lef.Sleeping);
		}

		[UnityTest]
		public IEnumerator ActorMovesIntoHouse() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			objectFactory.Create("House", 5, 5);
			Assert.That(housingneed != null);
			housingneed.fulfillment = 0;
			Assert.That(housingneed.IsCritical);
			Assert.That(Lef.house == null);
			Assert.That(houseCollection.Count == 1);
			// Before any action the single house is both available and free; Free is applied as a
			// filter over the available elements.
			Assert.That(houseCollection.AvailableElements().Count() == 1);
			Assert.That(houseCollection.AvailableElements().Where(HouseCC.Free).Count() == 1);
			yield return WaitForTaskGeneration(Lef);
			RunGeneralConsistencyTests();
			Assert.That(LefAction<MoveIntoHouse>() != null);
			// While MoveIntoHouse runs the house is reserved, so it leaves the available set and
			// the free count drops from 1 to 0.
			Assert.That(!houseCollection[0].Available());
			Assert.That(houseCollection.AvailableElements().Where(HouseCC.Free).Count() == 0);
			yield return WaitForTaskCompletion<MoveIntoHouse>(Lef, 10.0f);
			RunGeneralConsistencyTests();
			Assert.That(Lef.house != null);
			Assert.That(Lef.house.inhabitants.Contains(Lef));
			// Once Lef is an inhabitant the reservation is released and the house is available
			// again, while the housing need is satisfied.
			Assert.That(houseCollection[0].Available());
			Assert.That(!housingneed.IsCritical);
			Assert.That(housingneed.fulfillment > 0);
		}

		[UnityTest]
		public IEnumerator ActorMovesIntoHouseSeri() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			objectFactory.Create("House", 5, 5);
			housingneed.fulfillment = 0;
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.That(housingneed.IsCritical);
			Assert.That(Lef.house == null);
			Assert.That(houseCollection.Count == 1);
			Assert.That(houseCollection.AvailableElements().Count() == 1);
			Assert.That(houseCollection.AvailableElements().Where(HouseCC.Free).Count() == 1);
			yield return WaitForTaskGeneration(Lef);
			// A round trip right after task generation checks that the house reservation is saved;
			// a second one follows task completion.
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.That(LefAction<MoveIntoHouse>() != null);
			Assert.That(!houseCollection[0].Available());
			Assert.That(houseCollection.AvailableElements().Where(HouseCC.Free).Count() == 0);
			yield return WaitForTaskCompletion<MoveIntoHouse>(Lef, 10.0f);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.That(Lef.house != null);
			Assert.That(Lef.house.inhabitants.Contains(Lef));
			Assert.That(houseCollection[0].Available());
			Assert.That(!housingneed.IsCritical);
			Assert.That(housingneed.fulfillment > 0);
		}

		[UnityTest]
		public IEnumerator EvictedActorIsHomeless() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			objectFactory.Create("House", 5, 5);
			housingneed.fulfillment = 0;
			yield return WaitForTaskGeneration(Lef);
			yield return WaitForTaskCompletion<MoveIntoHouse>(Lef, 10.0f);
			Assert.That(Lef.house != null);
			// Evicts through the house panel: its first button follows, the next is slot 0.
			var ipc = Container.InstantiateComponent<HouseIPC>(new GameObject("HouseIPC"));
			// The panel is bound to the one house and refreshed before its buttons are searched,
			// so the index lookup sees the house's current inhabitants.
			ipc.Initialize(houseCollection[0]);
			ipc.UpdateUI();
			ipc.GetComponentsInChildren<WelmeraButton>()[1].onClicked.Invoke();
			// Unity defers Destroy to the end of the frame; the checks run in the same frame, so
			// the eviction must take effect during the click itself.
			Object.Destroy(ipc.gameObject);
			Assert.That(houseCollection[0].inhabitants.Count == 0);
			Assert.That(Lef.house == null);
		}

		[UnityTest]
		public IEnumerator NeedsFallAfterMoveOrder() {
			// No bonfire is created here; only the settler and navmesh are needed to issue a
			// manual move to tile 5,5.
			yield return SetupSettlerAndNavmesh();
			Lef.ManualGotoCommand(Tile55);
			// Fulfillment is sampled right after the move order and must be strictly lower 2.5
			// seconds later.
			var food = foodneed.fulfillment;
			// The move order restarts the work system; the needs must keep ticking.
			yield return new WaitForSeconds(2.5f);
			Assert.That(foodneed.fulfillment < food);
		}

		[UnityTest]
		public IEnumerator ActorSocializes() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			objectFactory.Create("Table", 5, 5);
			Assert.That(socialneed != null);
			socialneed.fulfillment = 0;
			Assert.That(socialneed.IsCritical);
			Assert.That(socialBuildings.Count == 1);
			// Available seats are summed over every social building; with one table this is that
			// table's free seat count, for example 4 if it has four seats.
			var seats = socialBuildings.Sum((SocialBuildingCC sb) => sb.Seats.AvailableElements().Count());
			var initseats = seats;
			Assert.That(seats > 0);
			yield return WaitForTaskGeneration(Lef);
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Socialize>() != null);
			seats = socialBuildings.Sum((SocialBuildingCC sb) => sb.Seats.AvailableElements().Count());
			// Socialize reserves exactly one seat, so the sum drops by one, for example from 4 to
			// 3, and must return to the initial value once the action ends.
			Assert.That(seats == initseats - 1);
			// Socializing is given 20 seconds instead of the 10 used for the other actions.
			yield return WaitForTaskCompletion<Socialize>(Lef, 20.0f);
			RunGeneralConsistencyTests();
			Assert.That(!socialneed.IsCritical);
			Assert.That(socialneed.fulfillment > 0);
			seats = socialBuildings.Sum((SocialBuildingCC sb) => sb.Seats.AvailableElements().Count());
			Assert.That(seats == initseats);
		}

		[UnityTest]
		public IEnumerator ActorSocializesSeri() {
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			objectFactory.Create("Table", 5, 5);
			socialneed.fulfillment = 0;
			var seats = socialBuildings.Sum((SocialBuildingCC sb) => sb.Seats.AvailableElements().Count());
			var initseats = seats;
			yield return WaitForTaskGeneration(Lef);
			// Round trips follow both task generation and task completion, so the seat reservation
			// and its release must each survive loading.
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.That(LefAction<Socialize>() != null);
			seats = socialBuildings.Sum((SocialBuildingCC sb) => sb.Seats.AvailableElements().Count());
			Assert.That(seats == initseats - 1);
			yield return WaitForTaskCompletion<Socialize>(Lef, 20.0f);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();
			Assert.That(!socialneed.IsCritical);
			Assert.That(socialneed.fulfillment > 0);
			seats = socialBuildings.Sum((SocialBuildingCC sb) => sb.Seats.AvailableElements().Count());
			Assert.That(seats == initseats);
		}
	}
}
