/*
 * Spawns a settler through the inherited object factory and checks that it starts inactive, that
 * Activate sets its activated flag, and that it has a navigation agent a second after activation.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using ModestTree;

namespace Tests
{
    public class BaseActorTest : AbstractMapBasedTest
    {
        [UnityTest]
        public IEnumerator SpawnActor()
        {
            GameObject actor_go = objectFactory.Create("settlerMale", 1, 1);
            Assert.That(actor_go != null);
            ActorCC actor = actor_go.GetComponent<ActorCC>();
            Assert.That(actor);
            Assert.That(!actor.activated);
            actor.Activate();
            Assert.That(actor.activated);
            yield return null;
        }


        [UnityTest]
        public IEnumerator ActorHasNavMesh()
        {
            GameObject actor_go = objectFactory.Create("settlerMale", 5, 5);
            ActorCC actor = actor_go.GetComponent<ActorCC>();
            actor.Activate();
            // The one-second wait gives the activated actor time to set up its navigation agent
            // before the check.
            yield return new WaitForSeconds(1f);
            Assert.That(actor.navMesh.GetAgent() != null);
            yield return null;
        }
    }
}
