/*
 * Tests that player actions started from the input layer turn a selection into zones or jobs, and
 * that a manual move command takes over a settler. An action is started either by firing a named
 * event on the input broadcast or by calling InputManager.SetAction. A tile or rectangle is then
 * selected through SelectionController, and at least one frame is yielded. The action is then
 * ended explicitly, and the matching injected collection is counted. The map, factories, tile
 * manager and the settler Lef all come from AbstractMapBasedTest.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using Assert = ModestTree.Assert;

namespace Tests
{
    [System.Serializable]
    public class ActionUITest : AbstractMapBasedTest
    {
        [Inject]
        InputManager inputManager;
        /// <summary>
        /// Reactive collections bound in the container, one per zone or job kind; each test reads
        /// their Count to see how many were created.
        /// </summary>
        [Inject]
        UniRx.ReactiveCollection<StockpileZoneCC> stockpileZones;
        [Inject]
        UniRx.ReactiveCollection<LoadingJobCC> loadingJobs;
        [Inject]
        UniRx.ReactiveCollection<ConstructionJobCC> constructionJobs;
        [Inject]
        UniRx.ReactiveCollection<MiningJobCC> miningJobs;
        [Inject]
        Signal.InputBroadcast inputBroadcast;
        [Inject]
        SelectionController selectionController;

        [UnityTest]
        public IEnumerator BuildAStockpile()
        {
            // Precondition on a fresh map: no stockpile exists and no action is current, so the
            // final count of 1 can only come from this selection.
            Assert.IsEqual(stockpileZones.Count, 0);
            Assert.IsNull(inputManager.currentAction);

            inputBroadcast.Fire("DoStockpile");
            Assert.IsNotNull(inputManager.currentAction);
            RunGeneralConsistencyTests();

            // The rectangle starts at tile (3,3) and is 2 by 2, the same area that yields four
            // bonfire jobs below.
            selectionController.SelectArea(new Rect(3, 3, 2, 2));
            // One frame lets the selection be handled before the action is checked.
            yield return null;

            // A selection does not end the action; it stays current until DeactivateCurrentAction
            // is called.
            Assert.IsNotNull(inputManager.currentAction);

            inputManager.DeactivateCurrentAction();
            Assert.IsNull(inputManager.currentAction);

            // The whole 2x2 selection makes a single stockpile zone, not one per tile.
            Assert.IsEqual(stockpileZones.Count, 1);
            RunGeneralConsistencyTests();
        }

        [UnityTest, NUnit.Framework.Ignore("no bonfire, so no tile is the player's, and DoLoad marks only items on player tiles")]
        public IEnumerator LoadALog()
        {
            objectFactory.Create(objectTypeRepo.Get("log"), 3, 3);
            inputBroadcast.Fire("DoLoad");
            Assert.IsNotNull(inputManager.currentAction);
            RunGeneralConsistencyTests();

            selectionController.SelectArea(new Rect(3, 3, 2, 2));
            yield return null;
            yield return null;
            yield return null;

            Assert.IsNotNull(inputManager.currentAction);

            inputManager.DeactivateCurrentAction();
            Assert.IsNull(inputManager.currentAction);

            Assert.IsEqual(loadingJobs.Count, 1);
        }

        [UnityTest]
        public IEnumerator ConstructABonfire()
        {
            yield return CreateBonfire();

            // SetAction returns the new current action; the cast to DoBuild is needed to choose
            // which object type gets built.
            DoBuild doBuild = inputManager.SetAction("DoBuild") as DoBuild;
            doBuild.SetType(objectTypeRepo.Get("bonfire"));
            Assert.IsNotNull(inputManager.currentAction);
            RunGeneralConsistencyTests();

            // A single-tile selection, so exactly one construction job is expected.
            selectionController.SelectTile(tileManager.Get(3, 3));
            yield return null;

            Assert.IsNotNull(inputManager.currentAction);

            inputManager.DeactivateCurrentAction();
            Assert.IsNull(inputManager.currentAction);

            Assert.IsEqual(constructionJobs.Count, 1);
        }

        [UnityTest]
        public IEnumerator ConstructMultipleBonfires()
        {
            yield return CreateBonfire();

            DoBuild doBuild = inputManager.SetAction("DoBuild") as DoBuild;
            doBuild.SetType(objectTypeRepo.Get("bonfire"));
            Assert.IsNotNull(inputManager.currentAction);
            RunGeneralConsistencyTests();

            selectionController.SelectArea(new Rect(3, 3, 2, 2));
            yield return null;

            Assert.IsNotNull(inputManager.currentAction);

            inputManager.DeactivateCurrentAction();
            Assert.IsNull(inputManager.currentAction);

            // Same 2x2 rectangle as the stockpile test, but building makes one job per tile: 2 x 2
            // = 4.
            Assert.IsEqual(constructionJobs.Count, 4);
        }

        [UnityTest, NUnit.Framework.Ignore("no bonfire, so no tile is the player's, and DoMine marks only rocks on player tiles")]
        public IEnumerator MineARock()
        {
            // Five rocks in column x = 3 from y = 2 to 6; the 1x1 selection at (3,3) covers only
            // one, so neighbours must not be marked.
            for (int y = 2; y <= 6; ++y)
            {
                objectFactory.Create(objectTypeRepo.Get("rock"), tileManager.Get(3, y));
            }
            inputBroadcast.Fire("DoMine");
            Assert.IsNotNull(inputManager.currentAction);
            RunGeneralConsistencyTests();

            selectionController.SelectArea(new Rect(3, 3, 1, 1));
            yield return null;

            Assert.IsNotNull(inputManager.currentAction);

            inputManager.DeactivateCurrentAction();
            Assert.IsNull(inputManager.currentAction);

            Assert.IsEqual(miningJobs.Count, 1);
        }

        [UnityTest, NUnit.Framework.Ignore("no bonfire, so no tile is the player's, and DoMine marks only rocks on player tiles")]
        public IEnumerator MineNineRocks()
        {
            // A 5x5 block of 25 rocks; the 3x3 selection from (3,3) covers tiles 3..5 on each
            // axis, so 9 mining jobs.
            for (int x = 2; x <= 6; ++x)
                for (int y = 2; y <= 6; ++y)
                {
                    objectFactory.Create(objectTypeRepo.Get("rock"), tileManager.Get(x, y));
                }
            inputBroadcast.Fire("DoMine");

            selectionController.SelectArea(new Rect(3, 3, 3, 3));
            yield return null;

            Assert.IsNotNull(inputManager.currentAction);

            inputManager.DeactivateCurrentAction();
            Assert.IsNull(inputManager.currentAction);

            Assert.IsEqual(miningJobs.Count, 9);
        }

        [UnityTest]
        public IEnumerator InterruptTask()
        {
            yield return CreateBonfire();

            yield return SetupSettlerAndNavmesh();

            // With no work assigned, the first task Lef gets must be wandering or idling.
            yield return WaitForTaskGeneration(Lef);
            UnityEngine.Debug.Log("task = " + Lef.workSystem.task);
            Assert.That(this.LefAction<Actions.Wander>() != null || this.LefAction<Actions.Idle>() != null);
            RunGeneralConsistencyTests();
            Assert.That(Lef.workSystem.queuetask == null);

            // The manual command does not queue behind the current task: queuetask stays null and
            // Goto becomes Lef's action.
            Lef.ManualGotoCommand(tileManager.Get(5, 5));
            UnityEngine.Debug.Log("task = " + Lef.workSystem.task);
            Assert.That(Lef.workSystem.queuetask == null);
            Assert.That(this.LefAction<Actions.Goto>() != null);
            // Tile (5,5) maps to world position (5, 0, 5); the check allows 0.001 of error.
            Assert.IsApproximately(this.LefAction<Actions.Goto>().target, new Vector3(5, 0.0f, 5), 0.001f);
        }
    }
}
