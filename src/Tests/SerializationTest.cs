/*
 * Checks that game state survives a JSON round trip through SerializableRepresentationOfGameState
 * and Unity's JsonUtility. Each test builds state on the map from AbstractMapBasedTest, serializes
 * it, clears the world and deserializes. It then asserts that items, tag entries and zones match
 * the state before. SerializeAndDeserializeTree spells out the whole sequence by hand:
 * instantiate, Serialize, ToJson, clear, FromJson, Inject, Deserialize. The later tests use the
 * base class helper SerializeAndDeserialize instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ModestTree;
using NavMeshPlus.Components;
using Priority_Queue;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using Object = UnityEngine.Object;

namespace Tests
{
    public class SerializationTest : AbstractMapBasedTest
    {
        [Inject] private ZoneManager zoneManager;
        [Inject] private ReactiveCollection<StockpileZoneCC> stockpileZones;
        [Inject] private ObjectDestroyer objectDestroyer;

        [UnityTest]
        public IEnumerator SerializingAnEmptyWorld()
        {
            // Created through the Zenject container so the container can supply its dependencies
            // before Serialize reads the world.
            var serialRep = Container.Instantiate<SerializableRepresentationOfGameState>();
            serialRep.Serialize();
            string stringrep = JsonUtility.ToJson(serialRep);
            Assert.That(stringrep != null);
            // Only checks that more than a trivial JSON object came out; the content itself is not
            // inspected.
            Assert.That(stringrep.Length > 10);
            yield break;
        }

        [UnityTest]
        public IEnumerator DeSerializingAnEmptyWorld()
        {
            var serialRep = Container.Instantiate<SerializableRepresentationOfGameState>();
            serialRep.Serialize();
            string stringrep = JsonUtility.ToJson(serialRep);
            serialRep = null;
            serialRep = JsonUtility.FromJson<SerializableRepresentationOfGameState>(stringrep);
            Assert.That(serialRep != null);
            serialRep.Deserialize();
            yield break;
        }

        [UnityTest]
        public IEnumerator SerializeAndDeserializeTree()
        {
            objectFactory.Create("Log", 5, 5);
            // One log on tile (5,5) must also give exactly one entry in tagRepo, which is what the
            // restore is checked against later.
            Assert.That(tileManager.Get(5, 5).itemsOnTile.Count == 1);

            Assert.That(tagRepo.Items.Count == 1);
            
            var serialRep = Container.Instantiate<SerializableRepresentationOfGameState>();
            serialRep.Serialize();
            string stringrep = JsonUtility.ToJson(serialRep);
            serialRep = null;
            // Clearing after the string is saved means the restored log can only come from the
            // JSON, as the next two asserts confirm.
            clearWorld.Fire();
            
            Assert.That(tileManager.Get(5, 5).itemsOnTile.Count == 0);
            Assert.That(tagRepo.Items.Count == 0);
            
            serialRep = JsonUtility.FromJson<SerializableRepresentationOfGameState>(stringrep);
            Assert.That(serialRep != null);
            // JsonUtility.FromJson builds a plain new object outside Zenject, so dependencies are
            // injected here before Deserialize runs.
            Container.Inject(serialRep);
            // Deserialize is yielded so the test waits for it to finish before checking the
            // restored counts.
            yield return serialRep.Deserialize();
            
            Assert.That(tagRepo.Items.Count == 1);
            Assert.That(tileManager.Get(5, 5).itemsOnTile.Count == 1);
        }

        [UnityTest]
        public IEnumerator SerializationTestUtil()
        {
            objectFactory.Create("Log", 5, 5);

            yield return SerializeAndDeserialize();
            Assert.That(tagRepo.Items.Count == 1);
            Assert.That(tileManager.Get(5, 5).itemsOnTile.Count == 1);
        }


        [UnityTest]
        public IEnumerator SerializeZone()
        {
            yield return CreateBonfire();

            var zone = zoneManager.Create<StockpileZoneCC>(new[] {Tile55});
            var zonename = zone.name;

            Assert.IsEqual(zone.tiles.Count, 1);
            Assert.IsEqual(stockpileZones.Count, 1);
            Assert.IsNotNull(Tile55.zone);
            Assert.IsEqual(Tile55.zone.GetType(), typeof(StockpileZoneCC));

            yield return SerializeAndDeserialize();
            RunGeneralConsistencyTests();

            Assert.IsEqual(stockpileZones.Count, 1);
            Assert.IsNotNull(stockpileZones[0].tiles);
            Assert.IsEqual(stockpileZones[0].tiles.Count, 1);
            // Compared with == against Tile55, so the restored zone must point back at the tile
            // Tile55 returns, and that tile's zone must be a StockpileZoneCC with the saved name.
            Assert.That(stockpileZones[0].tiles[0] == Tile55);
            Assert.IsNotNull(Tile55.zone);
            zone = Tile55.zone as StockpileZoneCC;
            Assert.IsNotNull(zone);
            Assert.IsEqual(zone.tiles.Count, 1);
            Assert.IsEqual(Tile55.zone.GetType(), typeof(StockpileZoneCC));
            Assert.IsEqual(Tile55.zone.name, zonename);
        }
    }
}
