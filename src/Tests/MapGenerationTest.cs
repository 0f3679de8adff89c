/*
 * Tests map spawning and a float helper used by spawn point sampling: the pig type's SpawnerInfo
 * must give a cluster size that realises to 4 every time without creating actors, and only DoSpawn
 * then adds four actors to the player faction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModestTree;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;

namespace Tests
{
    public class MapGenerationTest : AbstractMapBasedTest
    {
        [Inject]
        private MapSpawner mapSpawner;

        [UnityTest]
        public System.Collections.IEnumerator MultiSpawn()
        {
            ObjectType sheep = objectTypeRepo.Get("pig");

            Assert.That(sheep.CI<SpawnerInfo>() != null);

            Assert.IsEqual(sheep.CI<SpawnerInfo>().SpawnClusterSize.min, 4f);
            Assert.IsEqual(sheep.CI<SpawnerInfo>().SpawnClusterSize.max, 4f);
            Assert.IsEqual(sheep.CI<SpawnerInfo>().SpawnClusterExtent, 3);

            Assert.IsEqual(actors.Count, 0);

            // With min and max both 4, RealizeInt can only yield 4; the 100 draws check that no
            // random value gets through.
            for (int i = 0; i < 100; i++)
            {
                Assert.IsEqual(sheep.CI<SpawnerInfo>().SpawnClusterSize.RealizeInt(), 4);
            }

            Assert.IsEqual(actors.Count, 0); // RealizeInt doesn't instantiate stuff
            Assert.IsEqual(Faction.Player.All.Count, 0);
            RunGeneralConsistencyTests();

            // One call spawns a whole cluster of four at (3,3), all counted both in actors and in
            // Faction.Player.All.
            mapSpawner.DoSpawn(new Vector2(3, 3), sheep, Faction.Player, true);
            Assert.IsEqual(actors.Count, 4);
            Assert.IsEqual(Faction.Player.All.Count, 4);
            yield break;
        }

        // Spawn point sampling keeps the candidate whose nearest point is farthest, so the
        // smallest of a list of squared distances must be found, not default 0.
        [UnityTest]
        public System.Collections.IEnumerator SmallestOfFloats()
        {
            Assert.IsEqual(new[] { 9f, 4f, 16f }.SmallestOrDefault(), 4f);
            // An empty array yields 0f, the float default, so a caller cannot tell an empty list
            // from a true smallest value of zero.
            Assert.IsEqual(new float[0].SmallestOrDefault(), 0f);
            yield break;
        }
    }
}
