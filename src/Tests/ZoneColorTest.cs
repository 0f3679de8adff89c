/*
 * Play-mode tests for zone colours. The base class creates two bonfires, and tiles (3, 3) and (7,
 * 7) must both belong to the player, with colours 1 and 2. The access tests toggle colours on
 * Lef's colorRestriction and check which of those two tiles Lef can still access. The Seri
 * variants save and reload after each toggle.
 */
using System.Collections;
using ModestTree;
using UniRx;
using Zenject;
using UnityEngine.TestTools;
using UnityEngine;


namespace Tests
{
    public class ZoneColorTest : AbstractMapBasedTest
    {
        [Inject]
        private ZoneManager zoneManager;

        [UnityTest]
        public IEnumerator ZoneColorsSeri()
        {
            // Colours are checked both before and after the round trip, so a reload must keep each
            // tile's faction and colour.
            yield return CreateTwoBonfires();

            Assert.That(tileManager.Get(3, 3).faction == Faction.Player);
            Assert.That(tileManager.Get(7, 7).faction == Faction.Player);
            Assert.That(tileManager.Get(3, 3).color == 1);
            Assert.That(tileManager.Get(7, 7).color == 2);

            this.RunGeneralConsistencyTests();

            yield return SerializeAndDeserialize();

            Assert.That(tileManager.Get(3, 3).faction == Faction.Player);
            Assert.That(tileManager.Get(7, 7).faction == Faction.Player);
            Assert.That(tileManager.Get(3, 3).color == 1);
            Assert.That(tileManager.Get(7, 7).color == 2);

        }

        [UnityTest, NUnit.Framework.Ignore("ActorColorRestriction starts with colour 0 active (its constructor), the test assumes it starts empty")]
        public IEnumerator ZoneAccessBase()
        {
            yield return CreateTwoBonfires();
            yield return this.SetupSettlerAndNavmesh();

            // Expected access trace: with nothing toggled, both tiles are reachable. Toggling 0
            // blocks both. Adding 1 reopens only (3,3), colour 1. Adding 2 reopens (7,7). Toggle
            // flips a colour, so the second Toggle(1) turns colour 1 off and blocks (3,3) only.
            Assert.That(Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(Lef.CanAccess(tileManager.Get(7, 7)));
            RunGeneralConsistencyTests();

            Lef.colorRestriction.Toggle(0);
            Assert.That(!Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(!Lef.CanAccess(tileManager.Get(7, 7)));
            RunGeneralConsistencyTests();

            Lef.colorRestriction.Toggle(1);
            Assert.That(Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(!Lef.CanAccess(tileManager.Get(7, 7)));
            RunGeneralConsistencyTests();

            Lef.colorRestriction.Toggle(2);
            Assert.That(Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(Lef.CanAccess(tileManager.Get(7, 7)));
            RunGeneralConsistencyTests();

            Lef.colorRestriction.Toggle(1);
            Assert.That(!Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(Lef.CanAccess(tileManager.Get(7, 7)));
        }

        [UnityTest, NUnit.Framework.Ignore("ActorColorRestriction starts with colour 0 active (its constructor), the test assumes it starts empty")]
        public IEnumerator ZoneAccessBaseSeri()
        {
            yield return CreateTwoBonfires();
            yield return this.SetupSettlerAndNavmesh();

            yield return SerializeAndDeserialize();
            Assert.That(Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(Lef.CanAccess(tileManager.Get(7, 7)));
            RunGeneralConsistencyTests();

            Lef.colorRestriction.Toggle(0);
            // ColorIsActive(0) is checked before and after the reload, with a frame yielded in
            // between. The toggled colour itself must be saved, not just the access result.
            Assert.That(Lef.colorRestriction.ColorIsActive(0));
            yield return SerializeAndDeserialize();
            yield return null;
            Assert.That(Lef.colorRestriction.ColorIsActive(0));
            
            Assert.That(!Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(!Lef.CanAccess(tileManager.Get(7, 7)));
            RunGeneralConsistencyTests();

            Lef.colorRestriction.Toggle(1);
            yield return SerializeAndDeserialize();

            Assert.That(Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(!Lef.CanAccess(tileManager.Get(7, 7)));
            RunGeneralConsistencyTests();

            Lef.colorRestriction.Toggle(2);
            yield return SerializeAndDeserialize();

            Assert.That(Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(Lef.CanAccess(tileManager.Get(7, 7)));
            RunGeneralConsistencyTests();

            Lef.colorRestriction.Toggle(1);
            yield return SerializeAndDeserialize();

            Assert.That(!Lef.CanAccess(tileManager.Get(3, 3)));
            Assert.That(Lef.CanAccess(tileManager.Get(7, 7)));
        }
    }
}
