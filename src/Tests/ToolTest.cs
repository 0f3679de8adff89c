/*
 * Checks that a settler equips a tool only once it has priority for that tool's work. With no
 * priority, Equip gives null and the tool task type is "Combat". After Agriculture priority is set
 * to 1, Equip gives a result and the type becomes "Agriculture". The settler then runs an Equip
 * action and ends up as the tool's owner.
 */
using System.Collections;
using Actions;
using ModestTree;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;

namespace Tests {

    public class ToolTest : AbstractMapBasedTest {

        [Inject] BehavioursNeeds behavioursNeeds;

        [Inject] TaskGroupRepo taskGroupRepo;

        [UnityTest]
        public IEnumerator EquipAPickaxe() {
            yield return CreateBonfire();
            yield return SetupSettlerAndNavmesh();

            GameObject item = objectFactory.Create("WoodShovel", 3, 3);
            ToolCC tool = item.GetComponent<ToolCC>();

            /// Lef has with no goal no tool
            Assert.IsNull(behavioursNeeds.Equip(Lef));
            Assert.IsEqual( Lef.workSystem.ToolTaskType(), "Combat");
            RunGeneralConsistencyTests();

            /// Lef has priotiy to dig with it
            Lef.workSystem.taskgrouppriority[taskGroupRepo.Get("Agriculture")] = 1;
            Assert.IsNotNull(behavioursNeeds.Equip(Lef));
            Assert.IsEqual( Lef.workSystem.ToolTaskType(), "Agriculture");
            RunGeneralConsistencyTests();

            /// The settlers generates a tasks and picks the tool
            yield return WaitForTaskGeneration(Lef);
            Assert.That(LefAction<Equip>() != null); 
            RunGeneralConsistencyTests();
            yield return WaitForTaskCompletion<Equip>(Lef, 10);
            // Both sides of the link must hold: the settler holds the tool, and the tool names the
            // settler as owner.
            Assert.IsEqual(Lef.workSystem.equippedToolOrWeapon, tool);
            Assert.IsEqual(Lef, tool.owner);
        }
    }
}
