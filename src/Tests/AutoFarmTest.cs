/*
 * Tests that placing a Farm5x5 object at (5,5) registers one AutoFarmCC with a crane, hoppers and
 * storage, and that its plant type is kept. BasicSetup checks the parts on a live farm without a
 * job. BasicSetupSeri does a serialize round trip and then waits for the farm to create a job.
 */
using ModestTree;
using System.Collections;
using UnityEngine.TestTools;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Tests
{
    public class AutoFarmTest : AbstractMapBasedTest
    {
        [Inject]
        UniRx.ReactiveCollection<AutoFarmCC> autoFarms;

        [UnityTest]
        public IEnumerator BasicSetup()
        {
            var farm = objectFactory.Create("Farm5x5", 5, 5);
            // The farm is in autoFarms right after Create, so its plant type can be set before any
            // frame passes.
            autoFarms[0].SetPlantType(objectTypeRepo.Get("Wheat"));
            RunGeneralConsistencyTests();
            yield return null;
            Assert.IsEqual(autoFarms.Count, 1);
            Assert.IsNotNull(autoFarms[0].crane);
            // After one frame no job has been created yet.
            Assert.IsNull(autoFarms[0].currentJob);
            Assert.IsNotNull(autoFarms[0].hoppers);
            Assert.IsNotNull(autoFarms[0].storage);
            RunGeneralConsistencyTests();
            yield return null;
            Assert.IsEqual(autoFarms[0].GetPlantType().name, "Wheat");
        }

        [UnityTest]
        public IEnumerator BasicSetupSeri()
        {
            var farm = objectFactory.Create("Farm5x5", 5, 5);
            autoFarms[0].SetPlantType(objectTypeRepo.Get("Wheat"));
            Assert.IsEqual(autoFarms[0].GetPlantType().name, "Wheat");
            yield return null;
            yield return SerializeAndDeserialize();
            // After the reload, waits up to 2 for the farm to create its first job; the label
            // names the wait.
            yield return new WaitUntilWithTimeout(() => autoFarms[0].currentJob != null, "Autofarm Job Creation", 2);

            Assert.IsEqual(autoFarms.Count, 1);
            // The plant type field must survive the round trip, not only the GetPlantType result.
            Assert.IsNotNull(autoFarms[0].plantType);
            Assert.IsNotNull(autoFarms[0].crane);
            Assert.IsNotNull(autoFarms[0].currentJob);
            Assert.IsNotNull(autoFarms[0].hoppers);
            Assert.IsNotNull(autoFarms[0].storage);
            Assert.IsEqual(autoFarms[0].GetPlantType().name, "Wheat");
        }
    }
}
