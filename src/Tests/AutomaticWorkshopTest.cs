/*
 * Checks that a sawmill is fed logs by a column of inserters, both live and across save/load round
 * trips. Each test builds the map through the inherited object factory, yields frames so new
 * objects settle, and runs the inherited consistency checks between steps. The second test repeats
 * the first with SerializeAndDeserialize after each stage, so later assertions read restored state
 * instead of the objects created earlier.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using ModestTree;
using UniRx;


namespace Tests
{

    public class AutomaticWorkshopTest : AbstractMapBasedTest
    {
        /// <summary>
        /// The injected workshop collection is how the serialized test finds the sawmill again
        /// after loading.
        /// </summary>
        [Inject]
        RecipieUtil recipieUtil;
        [Inject]
        ReactiveCollection<AutomaticWorkshopCC> automaticWorkshops;


        [UnityTest]
        public System.Collections.IEnumerator InsertersLoadWorkshop()
        {
            yield return CreateBonfire();
            GameObject sm = objectFactory.Create("Sawmill", 5, 5);
            AutomaticWorkshopCC smaf = sm.GetComponent<AutomaticWorkshopCC>();
            RunGeneralConsistencyTests();
            yield return null;
            // With the sawmill at (5, 5), tiles (3, 4) and (3, 5) are input tiles but (3, 6) is
            // not, even though the building occupies (3, 6).
            Assert.That(smaf.InputTiles.Contains(tileManager.Get(3, 4)));
            Assert.That(smaf.InputTiles.Contains(tileManager.Get(3, 5)));
            Assert.That(!smaf.InputTiles.Contains(tileManager.Get(3, 6)));
            Assert.That(tileManager.Get(3, 6).stuffOnTile.Contains(sm));
            Assert.That(tileManager.Get(3, 6).stuffOnTile.Contains(sm));
            Assert.That(tileManager.Get(3, 6).itemsOnTile.Count() == 0);
            
            // Rotation 90 points each inserter along x, so the one at (2, 4) takes from (1, 4), as
            // checked below.
            GameObject i1 = objectFactory.Create("Inserter", 2, 4, null, 0, 90);
            objectFactory.Create("Inserter", 2, 5, null, 0, 90);
            objectFactory.Create("Inserter", 2, 6, null, 0, 90);
            yield return null;
            Assert.IsEqual(i1.GetComponent<InserterCC>().InputTile, tileManager.Get(1, 4));
            Assert.That(i1.GetComponent<InserterCC>().OutputTile.Available());
            RunGeneralConsistencyTests();

            GameObject log1 = objectFactory.Create("Log", 1, 4);
            GameObject log2 = objectFactory.Create("Log", 1, 5);
            GameObject log3 = objectFactory.Create("Log", 1, 6);
            yield return null;
            yield return new WaitForSeconds(3f);
            RunGeneralConsistencyTests();
            // The logs at y = 4 and 5 reach the input tiles at x = 3. The log at y = 6 stays on
            // its inserter's tile (2, 6), since (3, 6) is not an input tile.
            Assert.IsEqual(tileManager.Get(log1), tileManager.Get(3, 4));
            Assert.IsEqual(tileManager.Get(log2), tileManager.Get(3, 5));
            Assert.IsEqual(tileManager.Get(log3), tileManager.Get(2, 6));
            RunGeneralConsistencyTests();
        }

        [UnityTest]
        public System.Collections.IEnumerator InsertersLoadWorkshopSeri()
        {
            yield return CreateBonfire();
            GameObject sm = objectFactory.Create("Sawmill", 5, 5);
            AutomaticWorkshopCC smaf = sm.GetComponent<AutomaticWorkshopCC>();
            RunGeneralConsistencyTests();
            yield return null;
            yield return SerializeAndDeserialize();

            // After the round trip the sawmill is read from the injected collection, not from the
            // reference taken before it.
            smaf = automaticWorkshops[0];
            Assert.That(smaf.InputTiles.Contains(tileManager.Get(3, 4)));
            Assert.That(smaf.InputTiles.Contains(tileManager.Get(3, 5)));
            Assert.That(!smaf.InputTiles.Contains(tileManager.Get(3, 6)));
            Assert.That(tileManager.Get(3, 6).stuffOnTile.Contains(smaf.gameObject));
            Assert.That(tileManager.Get(3, 6).stuffOnTile.Contains(smaf.gameObject));
            Assert.That(tileManager.Get(3, 6).itemsOnTile.Count() == 0);

            objectFactory.Create("Inserter", 2, 4, null, 0, 90);
            objectFactory.Create("Inserter", 2, 5, null, 0, 90);
            objectFactory.Create("Inserter", 2, 6, null, 0, 90);
            yield return null;
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            objectFactory.Create("Log", 1, 4);
            objectFactory.Create("Log", 1, 5);
            objectFactory.Create("Log", 1, 6);
            yield return new WaitForSeconds(3f);
            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();
            
            // The names Log 1 to Log 3 are expected to follow creation order, at y = 4, 5 and 6.
            GameObject log1 = MetaRepository.GoDict["Log 1"];
            GameObject log2 = MetaRepository.GoDict["Log 2"];
            GameObject log3 = MetaRepository.GoDict["Log 3"];
            Assert.IsEqual(tileManager.Get(log1), tileManager.Get(3, 4));
            Assert.IsEqual(tileManager.Get(log2), tileManager.Get(3, 5));
            Assert.IsEqual(tileManager.Get(log3), tileManager.Get(2, 6));
        }
    }
}
