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
	/// Walls joining their neighbours, a harbour taking supply ships, and a railway crossing's gate.
	/// </summary>
	public class MapPartsTest : AbstractMapBasedTest
	{
		[Inject] ReactiveCollection<TrainFactoryCC> trainFactories;
		[Inject] ReactiveCollection<LocomotiveCC> locomotives;

		[UnityTest]
		public IEnumerator WallJoinsANeighbourBuiltLater()
		{
			var first = objectFactory.Create("Wall", 5, 5);
			yield return null;
			Assert.IsEqual(first.transform.childCount, 0);
			// The new wall is to the right of the first, so the first owns the connector between them.
			objectFactory.Create("Wall", 6, 5);
			yield return null;
			yield return null;
			Assert.IsEqual(first.transform.childCount, 1);
		}

		[UnityTest]
		public IEnumerator HarbourTakesTheNextShipOnceOneLeaves()
		{
			var harbour = objectFactory.Create("Harbour", 5, 6).GetComponent<HarbourCC>();
			yield return null;
			var ship = Container.Instantiate<SupplyingShip>();
			ship.goods.Add(objectTypeRepo.Get("Log"));
			// As CargoShipSpawner does for a waiting ship: the harbour is claimed, then approached.
			harbour.currentShip = ship;
			ship.ApproachHarbour(harbour);
			yield return new WaitUntilWithTimeout(() => ship.cargoShip == null, "cargo ship gone", 60f);
			Assert.That(harbour.storage.StoredItems().Any(i => i.GetObjectType().name == "Log"));
			Assert.IsNull(harbour.currentShip);
		}

		[UnityTest]
		public IEnumerator CrossingGateClosesForATrain()
		{
			yield return CreateBonfire();
			for (int i = 0; i <= 9; i++) objectFactory.Create("TracksStraight", 5, i);
			for (int i = 0; i <= 3; i++) objectFactory.Create("TrainFactory", 5, i);
			// The crossing watches the three by three tiles around (6,7), which hold track (5,6) to (5,8).
			var crossing = objectFactory.Create("RailwayCrossing", 6, 6);
			yield return new WaitForSeconds(1f);
			var gate = crossing.transform.GetChild(0);
			Assert.That(Quaternion.Angle(gate.localRotation, Quaternion.identity) > 70);

			trainFactories[0].BuildTrain();
			yield return null;
			locomotives[0].active = true;
			yield return new WaitUntilWithTimeout(() => Quaternion.Angle(gate.localRotation, Quaternion.identity) < 1, "gate closed", 15f);
			Assert.That(Quaternion.Angle(gate.localRotation, Quaternion.identity) < 1);
		}
	}
}
