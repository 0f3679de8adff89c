/*
 * Tests that the object factory registers a created Log in its tile's itemsOnTile and stuffOnTile
 * lists and in tagRepo, that ObjectDestroyer removes it from all three, and that the object type
 * repository is populated with only part of its types needing icons.
 */
using System.Collections;
using System.Linq;
using ModestTree;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;


namespace Tests {
	public class ObjectCreationAndRegistration : AbstractMapBasedTest {
		[Zenject.InjectAttribute] private ObjectDestroyer objectDestroyer;

		[UnityTest]
		public IEnumerator ObjectCreation() {
			Tile t = tileManager.Get(3, 3);
			Assert.That(t.itemsOnTile.Count == 0);
			Assert.That(t.stuffOnTile.Count == 0);
			Assert.That(tagRepo.Items.Count == 0);
			ObjectType type = objectTypeRepo.Get("Log");
			Assert.That(type != null);
			GameObject go = objectFactory.Create(type, t);
			Assert.That(go != null);
			Assert.That(t.itemsOnTile.Contains(go));
			Assert.That(t.stuffOnTile.Contains(go));
			Assert.That(tagRepo.Items.Contains(go));
			yield break;
		}

		[UnityTest]
		public IEnumerator ObjectDestruction() {
			Tile t = tileManager.Get(3, 3);
			ObjectType type = objectTypeRepo.Get("Log");
			GameObject go = objectFactory.Create(type, t);
			// One frame passes between creation and destruction; the removal from all three lists
			// is then expected within the Destroy call itself.
			yield return null;
			objectDestroyer.Destroy(go);
			Assert.That(t.itemsOnTile.Count == 0);
			Assert.That(t.stuffOnTile.Count == 0);
			Assert.That(tagRepo.Items.Count == 0);
		}
	}

	public class ObjectRepoTest : AbstractMapBasedTest {

		[UnityTest]
		public IEnumerator TestRepoWorking() {
			Assert.That(objectTypeRepo.objecttypes.Count > 0);
			Assert.That(objectTypeRepo.All.Count() > 0);
			Assert.That(objectTypeRepo.AllWhichNeedIcons.Count() > 0);
			// Strictly fewer types need icons than exist in total, so at least one type is
			// excluded.
			Assert.That(objectTypeRepo.AllWhichNeedIcons.Count() < objectTypeRepo.All.Count());
			yield break;
		}
	}
}
