/*
 * Checks the variant and rotation that FourWayLookProcessorRoad gives road tiles based on their
 * neighbours, as a row of MudRoad grows along x at y = 5. A frame passes after each road is
 * created, before the looks are checked.
 */
using System.Collections;
using ModestTree;
using UnityEngine.TestTools;
using Zenject;
using UniRx;

namespace Tests
{
    public class RoadTest:AbstractMapBasedTest
    {
        [Inject]
        ReactiveCollection<RoadCC> roads;
        [Inject]
        FourWayLookProcessorRoad lookProcessor;

        [UnityTest]
        public IEnumerator RoadVar012()
        {
            var road1go = objectFactory.Create("MudRoad", 5, 5);
            var r1 = road1go.GetComponent<RoadCC>();
            yield return null;
            // A road with no neighbours gets variant 0.
            Assert.IsEqual(lookProcessor.GetLook(r1).var,0);
            RunGeneralConsistencyTests();
            var road2go = objectFactory.Create("MudRoad", 6, 5);
            var r2 = road2go.GetComponent<RoadCC>();
            yield return null;
            // Two adjacent roads both get variant 1, with opposite rotations: 90 for the one at x
            // = 5 and 270 for the one at x = 6.
            Assert.IsEqual(lookProcessor.GetLook(r1).var, 1);
            Assert.IsEqual(lookProcessor.GetLook(r1).rot, 90); 
            Assert.IsEqual(lookProcessor.GetLook(r2).var, 1);
            Assert.IsEqual(lookProcessor.GetLook(r2).rot, 270);

            RunGeneralConsistencyTests();
            var road3go = objectFactory.Create("MudRoad", 7, 5);
            var r3 = road3go.GetComponent<RoadCC>();
            yield return null;
            Assert.IsEqual(lookProcessor.GetLook(r1).var, 1);
            Assert.IsEqual(lookProcessor.GetLook(r1).rot, 90);
            // With three in a row, the middle road becomes variant 2 at rotation -90. The end at x
            // = 5 keeps variant 1 and rotation 90, and the new end at x = 7 takes variant 1 and
            // rotation 270.
            Assert.IsEqual(lookProcessor.GetLook(r2).var, 2);
            Assert.IsEqual(lookProcessor.GetLook(r2).rot, -90);
            Assert.IsEqual(lookProcessor.GetLook(r3).var, 1);
            Assert.IsEqual(lookProcessor.GetLook(r3).rot, 270);
        }
    }
}
