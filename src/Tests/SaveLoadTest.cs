using System.Collections;
using ModestTree;
using UnityEngine;
using UnityEngine.TestTools;

namespace Tests {
	/// <summary>
	/// A save and load round trip must give back the same world.
	/// </summary>
	public class SaveLoadTest : AbstractMapBasedTest {

		// Iron puts its ore into the soil under it; loading must not add it a second time.
		[UnityTest]
		public IEnumerator SoilUnderIronKeepsItsContent() {
			objectFactory.Create("Soil", 5f, 5f);
			objectFactory.Create("Iron", 5f, 5f);
			int before = MetaRepository.GoDict["Soil 1"].AccessMineableContent().Count;
			Assert.That(before > 0);

			yield return SerializeAndDeserialize();

			Assert.IsEqual(MetaRepository.GoDict["Soil 1"].AccessMineableContent().Count, before);
		}

		// A plant is lifted onto the soil once; a loaded one keeps its saved height.
		[UnityTest]
		public IEnumerator PlantKeepsItsHeight() {
			objectFactory.Create("Tree", 5f, 5f);
			yield return null;
			float before = MetaRepository.GoDict["Tree 1"].transform.position.y;

			yield return SerializeAndDeserialize();
			yield return null;

			Assert.IsEqual(MetaRepository.GoDict["Tree 1"].transform.position.y, before);
		}
	}
}
