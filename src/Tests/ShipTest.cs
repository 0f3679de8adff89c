/*
 * Exercises ship cargo and passenger handling on the test map. Logs are loaded and unloaded
 * through LoadingJobCC and the Logistics behaviours, and settlers board and leave through the
 * ship's passengerHold. Each scenario has a variant ending in "Seri" that repeats it with
 * SerializeAndDeserialize round trips between steps. These variants check that counters, assigned
 * actions and passenger state survive. Each test creates a single boat and reaches it through
 * shipControllers[0] or the static ShipCC.instance, calling RunGeneralConsistencyTests between
 * steps.
 */
using System;
using System.Collections;
using System.Linq;
using ModestTree;
using NavMeshPlus.Components;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ShipTest : AbstractMapBasedTest
    {
        [Inject] private BehavioursLogistics behavioursLogistics;
        [Inject] private TaskGroupRepo taskGroupRepo;
        /// <summary>
        /// Every ShipCC known to the container; the tests read index 0 as the one boat they create.
        /// </summary>
        [Inject] private ReactiveCollection<ShipCC> shipControllers;
        /// <summary>
        /// Loading jobs known to the container; LoadALog expects the job added to its log to appear
        /// here.
        /// </summary>
        [Inject] private ReactiveCollection<LoadingJobCC> loadingJobs;

        [UnityTest]
        public IEnumerator SerializeShipCargo()
        {
            objectFactory.Create("boat", 5, 5);

            var log = objectTypeRepo.Get("log");
            // 44 is an arbitrary count in the log slot of the cargo hold, checked unchanged after
            // the round trip.
            shipControllers[0].cargoHold.Get(log).content = 44;

            yield return SerializeAndDeserialize();

            Assert.IsEqual(shipControllers[0].cargoHold.Get(log).content, 44);

            RunGeneralConsistencyTests();

            // tounload and beingunloaded are set independently of content, to 43 and 1, so each
            // counter is checked as saved on its own.
            shipControllers[0].cargoHold.Get(log).tounload = 43;
            shipControllers[0].cargoHold.Get(log).beingunloaded = 1;

            yield return SerializeAndDeserialize();

            Assert.IsEqual(shipControllers[0].cargoHold.Get(log).tounload, 43);
            Assert.IsEqual(shipControllers[0].cargoHold.Get(log).beingunloaded, 1);

            RunGeneralConsistencyTests();
        }

        [UnityTest]
        public IEnumerator LoadALog()
        {
            yield return CreateBonfire();

            yield return SetupSettlerAndNavmesh();

            var boat = objectFactory.Create("boat", 5, 5);
            // Despite its name, lorry is a log on tile (1,1); adding LoadingJobCC to it through
            // the container makes it a job for loading onto the boat.
            var lorry = objectFactory.Create("log", 1, 1);
            Container.InstantiateComponent<LoadingJobCC>(lorry);

            // One frame passes before checking that the job has registered and is available.
            yield return null;

            Assert.IsEqual(loadingJobs.Count(), 1);
            Assert.IsEqual(loadingJobs.AvailableElements().Count(), 1);

            // A non-null result means the Load behaviour finds work for Lef.
            Assert.IsNotNull(behavioursLogistics.Load(Lef));

            RunGeneralConsistencyTests();

            yield return WaitForTaskGeneration(Lef);

            Assert.IsNotNull(LefAction<Actions.Load>());

            // Once the Load task is generated, the log is no longer available.
            Assert.That(!lorry.Available());

            RunGeneralConsistencyTests();

            // Waits up to 10 seconds for the log to leave tagRepo, after which tile (1,1) must be
            // free again.
            yield return new WaitUntilWithTimeout(() => tagRepo.Items.Count() == 0, "Wait for log load.", 10f);

            Assert.That(tileManager.Get(1, 1).Available());

            RunGeneralConsistencyTests();
        }

        [UnityTest]
        public IEnumerator UnloadALog()
        {
            yield return CreateBonfire();

            var boatgo = objectFactory.Create("boat", 5, 5);
            var boat_comp = boatgo.GetComponent<ShipCC>();
            var log = objectTypeRepo.Get("log");
            Assert.That(boat_comp != null);

            boat_comp.cargoHold.Get(log).content = 5;
            // With content 5, one order marks a single unit: content stays 5 and tounload becomes
            // 1.
            boat_comp.cargoHold.Get(log).TryToIssueUnloadOrder();
            Assert.IsEqual(boat_comp.cargoHold.Get(log).content, 5);
            Assert.IsEqual(boat_comp.cargoHold.Get(log).tounload, 1);

            RunGeneralConsistencyTests();

            yield return SetupSettlerAndNavmesh();

            // Gives the Logistics task group priority 1 in Lef's work system before the Unload
            // behaviour is asked for work.
            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Logistics"), 1);

            Assert.IsNotNull(ShipCC.instance);
            Assert.IsNotNull(ShipCC.instance.cargoHold);
            Assert.IsEqual(ShipCC.instance.cargoHold.ItemsMarkedForUnload().Count(), 1);

            Assert.IsNotNull(behavioursLogistics.Unload(Lef));

            RunGeneralConsistencyTests();

            yield return WaitForTaskGeneration(Lef);

            Assert.IsNotNull(LefAction<Actions.Unload>());
            RunGeneralConsistencyTests();

            // Waits up to 10 seconds until Lef's navMesh reports a position, and the Unload action
            // must still be assigned afterwards.
            yield return new WaitUntilWithTimeout(() => Lef.navMesh.CheckPosition().HasValue, "NavMesh", 10f);
            RunGeneralConsistencyTests();
            Assert.IsNotNull(LefAction<Actions.Unload>());

            // No log exists yet; the wait below passes once the unloaded unit appears as one log
            // in tagRepo.
            Assert.IsEqual(tagRepo.CountItems(log), 0);

            RunGeneralConsistencyTests();

            yield return new WaitUntilWithTimeout(() => tagRepo.CountItems(log) == 1, "Create Logbert", 10f);
            RunGeneralConsistencyTests();
        }

        [UnityTest]
        public IEnumerator UnloadALogSeri()
        {
            yield return CreateBonfire();

            objectFactory.Create("boat", 5, 5);
            var log = objectTypeRepo.Get("log");

            shipControllers[0].cargoHold.Get(log).content = 5;
            shipControllers[0].cargoHold.Get(log).TryToIssueUnloadOrder();

            // The unload order is saved and restored before the settler is set up, so tounload 1
            // must come back from the JSON.
            yield return SerializeAndDeserialize();

            Assert.IsEqual(shipControllers[0].cargoHold.Get(log).tounload, 1);

            Assert.IsNotNull(ShipCC.instance);
            Assert.IsNotNull(ShipCC.instance.cargoHold);
            Assert.IsEqual(ShipCC.instance.cargoHold.ItemsMarkedForUnload().Count(), 1);
            RunGeneralConsistencyTests();

            yield return SetupSettlerAndNavmesh();

            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Logistics"), 1);
            Assert.IsNotNull(behavioursLogistics.Unload(Lef));

            RunGeneralConsistencyTests();
            yield return WaitForTaskGeneration(Lef);
            Assert.IsNotNull(LefAction<Actions.Unload>());
            RunGeneralConsistencyTests();
            // Lets the Unload action run for a second, so the next round trip is taken mid-action.
            // The action must still be assigned after it, and the log must still arrive.
            yield return new WaitForSeconds(1f);
            RunGeneralConsistencyTests();
            Assert.IsNotNull(LefAction<Actions.Unload>());

            yield return SerializeAndDeserialize();
            yield return null;

            RunGeneralConsistencyTests();
            Assert.IsNotNull(LefAction<Actions.Unload>());

            yield return new WaitForSeconds(1f);
            yield return new WaitForSeconds(1f);
            yield return new WaitUntilWithTimeout(() => tagRepo.CountItems(log) == 1, "Create Logbert", 10f);
            RunGeneralConsistencyTests();
        }

        [UnityTest]
        public IEnumerator LoadASettler()
        {
            yield return CreateBonfire();

            yield return SetupSettlerAndNavmesh();

            objectFactory.Create("boat", 3, 3);

            yield return null;

            RunGeneralConsistencyTests();
            
            // LoadAll does not move the settler at once. The actor is still present, the hold is
            // empty, and Lef gets a Board action instead.
            ShipCC.instance.passengerHold.LoadAll();
            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 1);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 0);
            Assert.That(LefAction<Actions.Board>() != null);
            
            RunGeneralConsistencyTests();

            // FindObjectsOfType returns only active objects, so a count of 0 means the boarded
            // settler is no longer an active ActorCC; the hold then has one passenger.
            yield return new WaitUntilWithTimeout(() => UnityEngine.Object.FindObjectsOfType<ActorCC>().Count() == 0,
                "Board", 15);
            yield return null;
            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 0);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 1);
        }

        [UnityTest]
        public IEnumerator LoadASettlerSeri()
        {
            yield return CreateBonfire();

            yield return SetupSettlerAndNavmesh();

            objectFactory.Create("boat", 3, 3);

            yield return SerializeAndDeserialize();
            yield return null;

            // Same sequence as LoadASettler with a round trip after each step, including while the
            // Board action is pending. The boarding wait allows 20 seconds instead of 15.
            ShipCC.instance.passengerHold.LoadAll();
            yield return SerializeAndDeserialize();
            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 1);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 0);
            RunGeneralConsistencyTests();

            yield return SerializeAndDeserialize();
            Assert.That(LefAction<Actions.Board>() != null);
            RunGeneralConsistencyTests();

            yield return new WaitUntilWithTimeout(() => UnityEngine.Object.FindObjectsOfType<ActorCC>().Count() == 0,
                "Board", 20);
            yield return SerializeAndDeserialize();
            yield return null;

            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 0);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 1);
        }

        [UnityTest]
        public IEnumerator UnLoadASettler()
        {
            yield return CreateBonfire();

            yield return SetupSettlerAndNavmesh();

            objectFactory.Create("boat", 3, 3);

            yield return null;

            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 1);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 0);
            RunGeneralConsistencyTests();

            // Unlike LoadAll, Load with the settler's GameObject takes effect within one frame and
            // needs no Board action: the actor disappears and the hold has one passenger.
            ShipCC.instance.passengerHold.Load(Lef.gameObject);
            yield return null;

            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 0);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 1);
            RunGeneralConsistencyTests();

            // UnloadAll brings the settler back as one active ActorCC after one frame and empties
            // the hold.
            ShipCC.instance.passengerHold.UnloadAll();
            yield return null;

            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 1);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 0);
        }

        [UnityTest]
        public IEnumerator UnLoadASettlerSeri()
        {
            yield return CreateBonfire();

            yield return SetupSettlerAndNavmesh();

            objectFactory.Create("boat", 3, 3);

            yield return SerializeAndDeserialize();
            yield return null;

            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 1);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 0);
            RunGeneralConsistencyTests();

            ShipCC.instance.passengerHold.Load(Lef.gameObject);
            // Each Load or UnloadAll is followed directly by a round trip, so the saved state is
            // the one right after the call. The counts must then match those in UnLoadASettler.
            yield return SerializeAndDeserialize();
            yield return null;

            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 0);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 1);
            RunGeneralConsistencyTests();

            ShipCC.instance.passengerHold.UnloadAll();
            yield return SerializeAndDeserialize();
            yield return null;

            Assert.IsEqual(UnityEngine.Object.FindObjectsOfType<ActorCC>().Count(), 1);
            Assert.IsEqual(ShipCC.instance.passengerHold.content.Count(), 0);
        }
    }
}
