/*
 * Play-mode tests that each check one game behaviour on the map prepared by AbstractMapBasedTest.
 * They use the services injected below together with the base class's objectFactory, tileManager,
 * objectTypeRepo and Container. Each test creates a few objects, lets frames pass with yield
 * return, WaitForSeconds or WaitUntilWithTimeout, and then asserts on the result. The drag tests
 * set a mouse button through EngineHost, yield one frame, and then call DragProcessor.Process by
 * hand with a start point and an end point. Some tests change data on repository objects, such as
 * the pig type's HerdingBehavior and the Well's InheritRecipiesFrom.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using ModestTree;
using UniRx;

namespace Tests
{
	/// <summary>
	/// Jobs whose code was missing or never started: herding, belt loading, border markers, the
	/// interval signals, sound, camera and selection drags, the tower's fire rate and inherited workshop recipes.
	/// </summary>
	public class JobsTest : AbstractMapBasedTest
	{
		[Inject] BehavioursIdle behavioursIdle;
		[Inject] BehavioursLogistics behavioursLogistics;
		[Inject] Signal.EveryHalfSecond everyHalfSecond;
		[Inject] Signal.EverySecond everySecond;
		[Inject] Signal.SoundEvent soundEvent;
		[Inject] WorkshopRecipeRepository recipeRepository;

		[UnityTest]
		public IEnumerator AnimalWandersToItsHerd()
		{
			UpdateNavMesh();
			// The herding value is set on the type info before either pig is created, so both pigs
			// are made from the changed type.
			objectTypeRepo.Get("pig").CI<ActorInfo>().HerdingBehavior = 1;
			var mate = objectFactory.Create("pig", 7, 7);
			var pig = objectFactory.Create("pig", 1, 1).GetComponent<ActorCC>();

			// Single throws unless the wander behaviour holds exactly one Wander action. The pig
			// stands about 8.5 units from its mate (from (1,1) to (7,7)), so a target within 3
			// units of the mate shows that the pig heads for its herd rather than wandering near
			// itself.
			var wander = behavioursIdle.Wander(pig).actions.OfType<Actions.Wander>().Single();
			Assert.That((wander.target - mate.transform.position).magnitude < 3);
			yield return null;
		}

		[UnityTest]
		public IEnumerator SettlerLoadsALogOntoABelt()
		{
			yield return CreateBonfire();
			var belt = objectFactory.Create("conveyorBeltStraight", 5, 5).GetComponent<ConveyorBeltCC>();
			var log = objectFactory.Create("log", 2, 2);
			yield return null;
			yield return SetupSettlerAndNavmesh();

			// The planned actions must include a DropOntoBelt step, and the wait that follows
			// checks that the log really lands on the belt within ten seconds.
			Assert.That(behavioursLogistics.LoadOntoBelt(Lef).actions.Any(a => a is Actions.DropOntoBelt));
			yield return new WaitUntilWithTimeout(() => belt.objectOnBelt == log, "log on belt", 10f);
			RunGeneralConsistencyTests();
		}

		[UnityTest]
		public IEnumerator BonfireDrawsBorderMarkers()
		{
			yield return CreateBonfire();
			var markers = MetaRepository.Dict.Keys.Where(go => go.Meta().type.name == "BorderMarker").ToList();
			Assert.That(markers.Count > 0);
			// Markers stand on owned tiles at the border, and leave them free to build on.
			Assert.That(markers.All(m => tileManager.Get(m).faction == Faction.Player && tileManager.Get(m).stuffOnTile.Count == 0));
			// Tile (1,1) near the bonfire is owned by the player and tile (9,9) has no faction, so
			// the owned area ends somewhere between them.
			Assert.That(tileManager.Get(1, 1).faction == Faction.Player && tileManager.Get(9, 9).faction == null);
		}

		[UnityTest]
		public IEnumerator IntervalSignalsFire()
		{
			int halves = 0, seconds = 0;
			everyHalfSecond.AsObservable.SubscribeVoid(() => halves++);
			everySecond.AsObservable.SubscribeVoid(() => seconds++);
			// 2.1 s takes in the fourth half-second tick and the second full-second tick, and
			// leaves 0.4 s before a fifth half tick could arrive, so the exact counts below hold.
			yield return new WaitForSeconds(2.1f);
			Assert.IsEqual(halves, 4);
			Assert.IsEqual(seconds, 2);
		}

		[UnityTest]
		public IEnumerator SoundEventPlaysOnTheObject()
		{
			var go = new GameObject("noisy");
			soundEvent.Fire("Construct", go);
			yield return null;
			yield return null;
			Assert.IsNotNull(go.GetComponent<AudioSource>());
			Assert.IsNotNull(go.GetComponent<AudioSource>().clip);
		}

		[UnityTest]
		public IEnumerator DragSelectsARectangleOfTiles()
		{
			var drag = Container.Resolve<DragProcessor>();
			Vector3 start = new Vector3(1, 0, 1), end = new Vector3(3, 0, 4);
			Rect rect = default;
			Tile hover = tileManager.Get(3, 4);
			EngineHost.SetMouseButton(0, true);
			yield return null;
			drag.Process(ref start, ref rect, ref hover);
			drag.Process(ref end, ref rect, ref hover);
			Assert.That(drag.IsSelecting(end));
			// The corners (1,1) and (3,4) are both counted: 3 columns by 4 rows gives 12 tiles.
			Assert.IsEqual(tileManager.TilesIn(rect).Count(), 12);

			EngineHost.SetMouseButton(0, false);
			yield return null;
			drag.Process(ref end, ref rect, ref hover);
			Assert.That(!drag.IsSelecting(end));
			// After the button is released, the rectangle shrinks to the single tile under the
			// mouse, which is (3,4).
			Assert.IsEqual(tileManager.TilesIn(rect).Single(), hover);
		}

		[UnityTest]
		public IEnumerator TowerShootsAtItsFireFrequency()
		{
			int shots = 0;
			Container.Resolve<ReactiveCollection<ProjectileCC>>().ObserveAdd().SubscribeVoid(() => shots++);
			objectFactory.Create("Tower", 1, 1, null, 0f, 0f, -1, Faction.Player);
			objectFactory.Create("Slime", 4, 4);
			// At two shots a second, two seconds give about 4 shots. The range 3 to 5 allows one
			// shot either way for timing at start-up.
			yield return new WaitForSeconds(2f);
			// Two shots a second, not one a frame.
			Assert.That(shots >= 3 && shots <= 5);
		}

		[UnityTest]
		public IEnumerator DragWithTheMiddleButtonMovesTheCamera()
		{
			var drag = Container.Resolve<DragProcessor>();
			// The test scene's camera controller is a plain scene object: it gets its target here.
			var camera = Object.FindObjectOfType<CameraController>();
			Container.Inject(camera);
			// near is 0.1 units from start, under the drag threshold, and far is 2 units away.
			Vector3 start = new Vector3(4, 0, 4), near = new Vector3(4.1f, 0, 4), far = new Vector3(6, 0, 4);
			Rect rect = default;
			Tile hover = tileManager.Get(4, 4);
			EngineHost.SetMouseButton(2, true);
			yield return null;
			var before = camera.position;
			drag.Process(ref start, ref rect, ref hover);
			// Under the minimum distance the camera stays.
			drag.Process(ref near, ref rect, ref hover);
			Assert.That(!drag.cameradraggingInProgress && camera.position == before);
			drag.Process(ref far, ref rect, ref hover);
			Assert.That(drag.cameradraggingInProgress);
			// The camera moves against the drag: before + (start - far) = before + (-2, 0, 0).
			Assert.IsApproximately(camera.position, before + (start - far), 0.001f);

			EngineHost.SetMouseButton(2, false);
			yield return null;
			drag.Process(ref far, ref rect, ref hover);
			Assert.That(!drag.cameradraggingInProgress);
		}

		[UnityTest]
		public IEnumerator WorkshopInheritsRecipes()
		{
			var well = objectTypeRepo.Get("Well").CI<ManualWorkshopInfo>();
			var sawmillRecipe = recipeRepository.First(r => r.Workshops == "Sawmill");
			Assert.That(!well.CanProduceRecipie(sawmillRecipe));
			well.InheritRecipiesFrom = "Sawmill";
			// Naming the Sawmill in InheritRecipiesFrom is the only change between the two checks,
			// and it is enough for the Well to accept a Sawmill recipe.
			Assert.That(well.CanProduceRecipie(sawmillRecipe));
			yield return null;
		}
	}
}
