using System.Collections;
using System.Collections.Generic;
using ModestTree;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using System.Linq;

namespace Tests {
	/// <summary>
	/// Map tests built on the Diorama layout: the map starts empty and is then filled by
	/// DioramaMapGenerator at its fixed size.
	/// </summary>
	public class DioramaTest : AbstractMapBasedTest {

		public DioramaTest() : base() {
		}

		/// <summary>
		/// The three bindings go together: the map info, its size and the generator must match, or
		/// the tile coordinates the tests assert on fall outside the map or differ.
		/// </summary>
		protected override void SetupMap() {
			// Setup map as empty
			Container.Bind<MapInfo>().FromMethod((x) => { return Container.Instantiate<MapInfoDispatcher>().CreateEmptyMap(); }).AsSingle();
			Container.Bind<MapSizeInfo> ().FromInstance(new MapSizeInfo() { Size = DioramaMapGenerator.DioramaSize }).AsSingle();
			Container.Bind<AbstractMapGenerator>().To<DioramaMapGenerator>().FromNewComponentOnNewGameObject().AsSingle();
		}

		[UnityTest]
		public IEnumerator DioramaSetupTest () {
			// Check that everything turned out as expected
			Assert.IsEqual(tileManager.Get(0, 0).type.name, "Floor_Ocean");
			Assert.IsEqual(tileManager.Get(0, 1).type.name, "Floor_Water");
			Assert.IsEqual(tileManager.Get(0, 3).type.name, "Floor_Sand");
			Assert.IsEqual(tileManager.Get(0, 7).type.name, "Floor_Grass");
			Assert.IsEqual(tileManager.Get(7, 7).type.name, "Floor_Earth");
			yield break;
		}

		// Check for a mineable entity being attached to the soil
		[UnityTest]
		public IEnumerator TerrainMineableAttachment () {
			// Exactly one object on the earth tile, so index 0 below is the soil.
			Assert.IsEqual(tileManager.Get(7,7).stuffOnTile.Count(), 1);
			GameObject soil = tileManager.Get(7, 7).stuffOnTile [0];
			Assert.IsEqual(soil.GetObjectType().name, "Soil");
			Assert.IsNotNull(soil.AccessMineableContent()); // has mineable content

			Assert.That(soil.AccessMineableContent().Count() == 0); // but: it's empty

			// Creating iron on the tile should be taken in by the soil as mineable content rather
			// than left as a loose item.
			objectFactory.Create(objectTypeRepo.Get("Iron"), tileManager.Get(7,7));

			Assert.IsNotNull(soil.AccessMineableContent()); // has mineable content
			Assert.That(soil.AccessMineableContent().Count() > 0); // and contains it just created
			yield break;
		}

		// Same as above, with a save and load round trip in between
		[UnityTest]
		public IEnumerator TerrainMineableAttachmentSeri () {
			Assert.IsEqual(tileManager.Get(7,7).stuffOnTile.Count(), 1);

			// The soil is fetched again after each load, since the objects from before the round
			// trip are replaced.
			yield return SerializeAndDeserialize();

			GameObject soil = tileManager.Get(7, 7).stuffOnTile [0];
			Assert.IsEqual(soil.GetObjectType().name, "Soil");
			Assert.IsNotNull(soil.AccessMineableContent()); // has mineable content

			Assert.That(soil.AccessMineableContent().Count() == 0); // but: it's empty

			objectFactory.Create(objectTypeRepo.Get("Iron"), tileManager.Get(7,7));

			yield return SerializeAndDeserialize();

			soil = tileManager.Get(7, 7).stuffOnTile [0];
			Assert.IsNotNull(soil.AccessMineableContent()); // has mineable content
			Assert.That(soil.AccessMineableContent().Count() > 0); // and contains it just created
		}

	}
}
