/*
 * Tests batched construction. A settler whose Construction task group is given priority is shown
 * construction sites, created as ConveyorBeltStraight objects with a ConstructionJobCC initialised
 * from the belt recipe, with MachineParts placed as material. After a frame, every site must be
 * reachable by the settler, the ingredients must be fetchable and a Construct behaviour must be
 * available. The generated task then holds several Construct actions. The second test repeats this
 * with five sites and a save and load between the steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModestTree;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;

namespace Tests
{
    public class MultiBuildTest : AbstractMapBasedTest
    {
        [Inject]
        TaskGroupRepo taskGroupRepo;

        [Inject]
        BehavioursProduction behavioursProduction;

        /// <summary>
        /// Collection read by the asserts; each ConstructionJobCC created below is counted in it,
        /// and its element at index 0 supplies the type whose ingredients are fetched.
        /// </summary>
        [Inject]
        ReactiveCollection<ConstructionJobCC> constructionControllers;

        [Inject]
        RecipieUtil recipieUtil;

        [UnityTest]
        public System.Collections.IEnumerator ConstructTwoBelts()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Construction"), 1);
            this.objectFactory.Create("MachineParts", 1, 1); // we need the material otherwise the construction site is rejected.
            var belt = objectTypeRepo.Get("ConveyorBeltStraight");
            Equals(belt.recipeInfo.MultiBuild, 4);
            for (int i = 1; i <= 2; i++)
            {
                var go = this.objectFactory.Create("ConveyorBeltStraight", 1, i);
                Container.InstantiateComponent<ConstructionJobCC>(go).Init(belt.recipeInfo);
            }

            // One frame passes so the new construction components are set up before the checks
            // run.
            yield return null;
            RunGeneralConsistencyTests();

            Assert.IsEqual(constructionControllers.AvailableElements().Where(Lef.CanAccess).Count(), 2);
            Assert.IsNotNull(recipieUtil.FetchIngredients(recipieUtil.BuiltFrom(this.constructionControllers[0].type), Lef, null));
            Assert.IsNotNull(this.behavioursProduction.Construct(Lef)); // I'm not certain why this is needed, but it is needed in the unit test, but not in real life.

            yield return this.WaitForTaskGeneration(Lef);

            Assert.That(this.LefAction<Actions.Construct>() != null);
            // Both sites end up as Construct actions in the same task, not in two separate tasks.
            Assert.IsEqual(Lef.workSystem.task?.actions.Where((Actions.AbstractAction a) => a is Actions.Construct).Count(), 2);

            RunGeneralConsistencyTests();
        }



        [UnityTest]
        public System.Collections.IEnumerator ConstructFourBeltsSeri()
        {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            Lef.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Construction"), 1);
            var belt = objectTypeRepo.Get("ConveyorBeltStraight");
            this.objectFactory.Create("MachineParts", 1, 1); // we need the material otherwise the construction site is rejected.
            Equals(belt.recipeInfo.MultiBuild, 4);
            for (int i = 3; i <= 7; i++)
            {
                var go = this.objectFactory.Create("ConveyorBeltStraight", 3, i);
                Container.InstantiateComponent<ConstructionJobCC>(go).Init(belt.recipeInfo);
            }

            yield return null;

            // Saves and restores the world after the sites exist, so every later check runs on
            // restored state.
            yield return this.SerializeAndDeserialize();

            yield return null;
            RunGeneralConsistencyTests();

            Assert.IsEqual(constructionControllers.AvailableElements().Where(Lef.CanAccess).Count(), 5);
            Assert.IsNotNull(recipieUtil.FetchIngredients(recipieUtil.BuiltFrom(this.constructionControllers[0].type), Lef, null));
            Assert.IsNotNull(this.behavioursProduction.Construct(Lef)); // I'm not certain why this is needed, but it is needed in the unit test, but not in real life.

            yield return this.WaitForTaskGeneration(Lef);
            // A second round trip follows task generation, so the settler's current task must also
            // survive save and load.
            yield return this.SerializeAndDeserialize();

            Assert.That(this.LefAction<Actions.Construct>() != null);
            // Five sites exist, but the task batches four of them as Construct actions.
            Assert.IsEqual(Lef.workSystem.task?.actions.Where((Actions.AbstractAction a) => a is Actions.Construct).Count(), 4);

            RunGeneralConsistencyTests();
        }
    }
}
