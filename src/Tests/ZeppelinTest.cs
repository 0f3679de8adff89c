/*
 * Play-mode tests that place a player-owned ZeppelinFactory at tile (3, 3). One frame later,
 * exactly one zeppelin must exist and be linked back to that factory. The second test runs the
 * same checks after a save and reload.
 */
using System.Collections;
using System.Linq;
using ModestTree;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using UniRx;


namespace Tests
{
    public class ZeppelinTest: AbstractMapBasedTest
    {
        [Inject] 
        ReactiveCollection<ZeppelinCC> zeppelins;
        
        [Inject]
        ReactiveCollection<ZeppelinFactoryCC> zeppelindepots;
        
        [UnityTest]
        public IEnumerator SpawnsZeppelin()
        {
            // The faction is passed by name, and the spawned zeppelin must carry the same faction,
            // Player.
            this.objectFactory.Create("ZeppelinFactory", 3, 3,faction:Faction.Player);

            RunGeneralConsistencyTests();
            
            yield return null;
            
            Assert.IsEqual(zeppelindepots.Count, 1);
            Assert.IsEqual(zeppelins.Count, 1);
            Assert.IsEqual(zeppelins[0].faction, Faction.Player);
            
            // The bounds are open: x and z must lie strictly between 2 and 4, within one unit of
            // the factory's tile.
            Assert.That(zeppelins[0].transform.position.x > 2f);
            Assert.That(zeppelins[0].transform.position.x < 4.0f);
            Assert.That(zeppelins[0].transform.position.z > 2f);
            Assert.That(zeppelins[0].transform.position.z < 4.0f);

            // The link runs both ways: the zeppelin's depot is the factory, and the factory's
            // zeppelin is the zeppelin's GameObject.
            Assert.IsEqual(zeppelins[0].depot, zeppelindepots[0]);
            Assert.IsEqual(zeppelins[0].gameObject,zeppelindepots[0].zeppelin);
        }
        
        [UnityTest]
        public IEnumerator SpawnsZeppelinSeri()
        {
            this.objectFactory.Create("ZeppelinFactory", 3, 3,faction:Faction.Player);

            yield return null;
            
            // The reload happens one frame after placement, and the same counts, position and
            // links must hold afterwards.
            yield return this.SerializeAndDeserialize();

            RunGeneralConsistencyTests();

            Assert.IsEqual(zeppelindepots.Count, 1);
            
            Assert.IsEqual(zeppelins.Count, 1);
            Assert.IsEqual(zeppelins[0].faction, Faction.Player);
            
            Assert.That(zeppelins[0].transform.position.x > 2f);
            Assert.That(zeppelins[0].transform.position.x < 4.0f);
            Assert.That(zeppelins[0].transform.position.z > 2f);
            Assert.That(zeppelins[0].transform.position.z < 4.0f);

            Assert.IsEqual(zeppelins[0].depot, zeppelindepots[0]);
            Assert.IsEqual(zeppelins[0].gameObject,zeppelindepots[0].zeppelin);
        }
        
    }
}
