using System.Collections;
using ModestTree;
using UnityEngine;
using UnityEngine.TestTools;

namespace Tests {
	/// <summary>
	/// Checks that a settler reveals fogged ground, and the items on it, within its reach.
	/// </summary>
	public class FogOfWarTest : AbstractMapBasedTest {
		public FogOfWarTest() : base() {
		}

		[UnityTest]
		public IEnumerator VisibilityTest() {

			Assert.IsNotNull(Object.FindObjectOfType<FogOfWarController>()); // just to be sure, mainly a documentation purpose

			GameObject log = objectFactory.Create(objectTypeRepo.Get("log"),tileManager.Get(3,3));
			Assert.That(log.HasComponent<MeshRenderer>());
			// Before any settler exists, both the tile and the item's renderer must be hidden.
			Assert.IsEqual(log.GetComponent<MeshRenderer>().enabled,false);

			Assert.IsEqual(tileManager.Get(3,3).visible,false);

			// The reveal is only expected once the settler and navmesh exist, so the asserts
			// before this line must stay before it.
			yield return SetupSettlerAndNavmesh();

			yield return new WaitForSeconds(1.0f); // simulate time for the settler to move (when not using mocked settlers)

			Assert.IsEqual(Lef.faction, Faction.Player);
			Assert.IsEqual(tileManager.Get(3,3).visible,true);
			Assert.IsEqual(log.GetComponent<MeshRenderer>().enabled,true);

		}

	}
}
