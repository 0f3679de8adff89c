/*
 * Play-mode tests of combat and death: a settler killed outright, a settler attacking a slime, and
 * six slimes wearing a settler down. They also cover a recruiting flag that still works after one
 * of its recruits has died and despawned. Each test builds its scene with a bonfire and usually a
 * settler with a navmesh, then steps through frames with timed waits. Three of the scenarios have
 * a twin ending in Seri that repeats the steps with a serialize and deserialize round trip between
 * them, checking that state survives each trip. CreateSlime is the shared helper that places
 * hostile slimes.
 */
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using ModestTree;
using UniRx;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace Tests
{

	/// <summary>
	/// Injected fields are filled by Zenject before the tests run; objectFactory, objectTypeRepo,
	/// Lef and the helper coroutines used below come from AbstractMapBasedTest.
	/// </summary>
	public class CombatTest : AbstractMapBasedTest
	{
		[Inject] TaskGroupRepo taskGroupRepo;
		[Inject] TaskTypeRepo taskTypeRepo;
		/// <summary>
		/// Holds the live actors; the slime tests search it for the first actor whose object type
		/// is Slime.
		/// </summary>
		[Inject] ReactiveCollection<ActorCC> actorCollection;
		[Inject] BehavioursCombat behavioursCombat;

		[UnityTest]
		public IEnumerator LefsDeath()
		{
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			Lef.GetComponent<HitpointCC>().Damage(9999,false);
			Assert.That(Lef != null);
			Assert.That(Lef.dead);
			var dc = Lef.GetComponent<DeathController>();
			Assert.That(dc != null);
			Assert.That(dc.deathProgress == 0f);
			// Setting deathPerSecond to 0.5 paces the waits below: after one second progress must
			// be above zero with the settler still present, and after three seconds in all no
			// SettlerMale may remain.
			dc.deathPerSecond = 0.5f;
			yield return new WaitForSeconds(1f);
			RunGeneralConsistencyTests();
			Assert.That(dc.deathProgress>0f); //not dead enough to have despawned yet
			yield return new WaitForSeconds(2f);
			RunGeneralConsistencyTests();
			Assert.That(Object.FindObjectsOfType<ActorCC>().Where(a=>a.type.name=="SettlerMale").Count()==0);//was despawned
		}

		[UnityTest]
		public IEnumerator RecruitAfterARecruitDied() {
			yield return CreateBonfire();
			// The flag gets two candidates, one of which is killed before recruitment runs, so
			// ExecuteRecruitment must cope with a destroyed entry in its list.
			var flag = objectFactory.Create("RecruitingFlag", 5, 5).GetComponent<RecruitingCC>();
			var dying = objectFactory.Create("settlerMale", 3f, 3f).GetComponent<ActorCC>();
			var living = objectFactory.Create("settlerMale", 4f, 4f).GetComponent<ActorCC>();
			flag.InitLists(new List<ActorCC> { dying, living }, new List<ActorCC>(), new Dictionary<ObjectType, int>());
			dying.GetComponent<HitpointCC>().Damage(9999, false);
			// A death rate of 10 per second lets the despawn finish well inside the five-second
			// limit of the wait below.
			dying.GetComponent<DeathController>().deathPerSecond = 10f;
			// This relies on Unity's overloaded == operator, which makes a destroyed object
			// compare equal to null.
			yield return new WaitUntilWithTimeout(() => dying == null, "despawn", 5);
			flag.ExecuteRecruitment();
			// Unity's Destroy takes effect at the end of the frame, so one frame must pass before
			// the flag can compare equal to null.
			yield return null;
			// The flag is used up and the living recruit joins the player.
			Assert.That(flag == null);
			Assert.That(living.faction == Faction.Player);
		}

		[UnityTest]
		public IEnumerator LefsDeathSeri()
		{
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();


			Lef.GetComponent<HitpointCC>().Damage(9999,false);
			Assert.That(Lef != null);
			Assert.That(Lef.dead);

			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			var dc = Lef.GetComponent<DeathController>();
			Assert.That(dc != null);
			// This check allows a margin below 0.1, where LefsDeath demands exactly zero, because
			// the round trips before it are coroutines and progress may grow while they run.
			Assert.That(dc.deathProgress < 0.1f);
			dc.deathPerSecond = 0.5f;
			yield return new WaitForSeconds(1f);

			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			// The component is looked up again so the check reads the DeathController that Lef
			// holds after the round trip, not the reference taken before it.
			dc = Lef.GetComponent<DeathController>();
			Assert.That(dc.deathProgress>0f); //not dead enough to have despawned yet
			yield return new WaitForSeconds(2f);

			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			Assert.That(Object.FindObjectsOfType<ActorCC>().Where(a=>a.type.name=="SettlerMale").Count()==0);//was despawned
		}

		[UnityTest, NUnit.Framework.Ignore("the next Attack task reuses, in the same frame, the pooled Task the test waits on, so an Attack stays in it until one side dies")]
		public IEnumerator LefAttacksSlime()
		{
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			ActorCC Slimebert = CreateSlime();
			var Slime = objectTypeRepo.Get("Slime");

			Assert.That(Lef.VisibleEnemies().Count()==1);
			Assert.That(Slimebert.VisibleEnemies().Count()==1);
			Assert.That(Slimebert.GetComponent<HitpointCC>()!=null);
			Assert.That(Slimebert.GetComponent<HitpointCC>().hitpoints==Slime.CI<HitpointInfo>().MaxHitpoints);
			Assert.That(Slimebert.GetComponent<HitpointCC>().HealthPercentage==1f);
			Assert.That(Faction.Player.FindTresspassers().Count()==1);

			yield return WaitForTaskGeneration(Lef);

			RunGeneralConsistencyTests();
			Assert.That(LefAction<Actions.Attack>()!=null);
			Assert.That(LefAction<Actions.Attack>().enemy==Slimebert.GetComponent<HitpointCC>());

			yield return WaitForTaskCompletion<Actions.Attack>(Lef, 10f);

			RunGeneralConsistencyTests();
			Assert.That(Slimebert!=null);
			Assert.That(Slimebert.GetComponent<HitpointCC>()!=null);
			Assert.That(Slime.CI<HitpointInfo>()!=null);
			Assert.That(Slimebert.GetComponent<HitpointCC>().hitpoints<Slime.CI<HitpointInfo>().MaxHitpoints);
			Assert.That(Slimebert.GetComponent<HitpointCC>().HealthPercentage<1f);
		}

		[UnityTest, NUnit.Framework.Ignore("the next Attack task reuses, in the same frame, the pooled Task the test waits on, so an Attack stays in it until one side dies")]
		public IEnumerator LefAttacksSlimeSeri()
		{
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			CreateSlime();
			var Slime = objectTypeRepo.Get("Slime");

			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			Assert.That(Faction.Enemy.All.Count()==1);
			Assert.That(Faction.Enemy.All.Contains(Slimebert));

			Assert.That(Faction.Player.All.Count()==1);
			Assert.That(Faction.Player.All.Contains(Lef));

			Assert.That(Object.FindObjectsOfType<ActorCC>().Count()>0);
			Assert.That(Object.FindObjectsOfType<ActorCC>().Where(a=>a.type.name=="SettlerMale").Count()>0);
			Assert.That(Lef.VisibleEnemies().Count()==1);
			Assert.That(Slimebert.VisibleEnemies().Count()==1);
			Assert.That(Slimebert.GetComponent<HitpointCC>()!=null);
			Assert.That(Slimebert.GetComponent<HitpointCC>().hitpoints==Slime.CI<HitpointInfo>().MaxHitpoints);
			Assert.That(Slimebert.GetComponent<HitpointCC>().HealthPercentage==1f);
			Assert.That(Faction.Player.FindTresspassers().Count()==1);

			yield return WaitForTaskGeneration(Lef);

			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			Assert.That(LefAction<Actions.Attack>()!=null);
			Assert.That(LefAction<Actions.Attack>().enemy==Slimebert.GetComponent<HitpointCC>());

			yield return WaitForTaskCompletion<Actions.Attack>(Lef, 10f);

			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			Assert.That(Slimebert.GetComponent<HitpointCC>().hitpoints<Slime.CI<HitpointInfo>().MaxHitpoints);
			Assert.That(Slimebert.GetComponent<HitpointCC>().HealthPercentage<1f);
		}

		[UnityTest]
		public IEnumerator LefDiesToSlimes()
		{
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			// All six slimes spawn on the same point, so Lef should see exactly six enemies and
			// the player faction should find six trespassers.
			Enumerable.Range(1,6).ForEach(CreateSlime);

			Assert.That(Lef.VisibleEnemies().Count()==6);
			Assert.That(Faction.Player.FindTresspassers().Count()==6);

			var Slime = objectTypeRepo.Get("Slime");
			var s =actorCollection.First(a=>a.GetObjectType()==Slime);
			// From the slime's side, Lef is its only enemy, and the enemy faction has no
			// trespassers at all. Only the slimes count as intruders.
			Assert.That(s.VisibleEnemies().Count()==1);
			Assert.That(Faction.Enemy.FindTresspassers().Count()==0);
			// The slime can attack only if the Combat task group has a positive priority and its
			// profession includes the Attack task type, so both are checked before waiting on task
			// generation.
			Assert.That(s.workSystem.taskgrouppriority[taskGroupRepo.Get("Combat")] > 0);
			Assert.That(s.profession.workTasks.Any(tt=>tt==taskTypeRepo.Get("Attack")));
			Assert.That(s.IsTrespassing());

			// The attack is triggered directly through BehavioursCombat, so this test does not
			// depend on the slime choosing to attack by itself.
			Assert.IsNotNull(behavioursCombat.Attack(s));

			yield return WaitForTaskGeneration(s);

			RunGeneralConsistencyTests();

			Assert.That(s.workSystem.task.actions.Any(a=>a is Actions.Attack));
			Assert.That(((Actions.Attack)s.workSystem.task.actions.First(a=>a is Actions.Attack)).enemy==Lef.GetComponent<HitpointCC>());

			// The wait has two stages. First the health must drop below full, which proves damage
			// lands. Then it must reach zero or less, which should leave Lef dead with a
			// DeathController.
			yield return new WaitUntilWithTimeout(()=>	LefHealth<1,"LefHealth<1");
			RunGeneralConsistencyTests();
			Debug.Log("LefHealth = "+LefHealth);
			yield return new WaitUntilWithTimeout(()=>	LefHealth<=0,"LefHealth<=0");
			RunGeneralConsistencyTests();
			Assert.That(Lef != null);
			Assert.That(Lef.dead);
			Assert.That(Lef.GetComponent<DeathController>()!=null);
		}

		[UnityTest]
		public IEnumerator LefDiesToSlimesSeri()
		{
			yield return CreateBonfire();
			yield return SetupSettlerAndNavmesh();
			Enumerable.Range(1,6).ForEach(CreateSlime);

			Assert.That(Lef.VisibleEnemies().Count()==6);
			Assert.That(Faction.Player.FindTresspassers().Count()==6);

			var Slime = objectTypeRepo.Get("Slime");
			var s =actorCollection.First(a=>a.GetObjectType()==Slime);
			Assert.That(s.VisibleEnemies().Count()==1);
			Assert.That(Faction.Enemy.FindTresspassers().Count()==0);
			Assert.That(s.workSystem.taskgrouppriority[taskGroupRepo.Get("Combat")] > 0);
			Assert.That(s.profession.workTasks.Any(tt=>tt==taskTypeRepo.Get("Attack")));

			yield return WaitForTaskGeneration(s);
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			Assert.That(Lef.VisibleEnemies().Count()==6);
			Assert.That(Faction.Player.FindTresspassers().Count()==6);

			// The slime is fetched again from actorCollection so the checks after the round trip
			// use the actor that is present now.
			s =actorCollection.First(a=>a.GetObjectType()==Slime);
			Assert.That(s.workSystem.task.actions.Any(a=>a is Actions.Attack));
			Assert.That(((Actions.Attack)s.workSystem.task.actions.First(a=>a is Actions.Attack)).enemy==Lef.GetComponent<HitpointCC>());

			// The attack is issued again after the round trip before the test waits for health to
			// drop.
			Assert.That(base.Container.Resolve<BehavioursCombat>().Attack(s)!=null);
			yield return new WaitUntilWithTimeout(()=>	LefHealth<1,"LefHealth<1");
			yield return SerializeAndDeserialize();
			RunGeneralConsistencyTests();

			// Faction membership and visibility are checked again after the second round trip, and
			// the attack is re-issued once more for the final wait.
			s =actorCollection.First(a=>a.GetObjectType()==Slime);
			Assert.That(s.faction==Faction.Enemy);
			Assert.That(Lef.faction==Faction.Player);
			Assert.That(Lef.VisibleEnemies().Count()==6);
			Assert.That(Faction.Player.FindTresspassers().Count()==6);
			Assert.That(s.VisibleEnemies().Count()==1);

			Assert.That(base.Container.Resolve<BehavioursCombat>().Attack(s)!=null);
			// A longer limit of 15 is passed here than in the wait at the same stage of
			// LefDiesToSlimes.
			yield return new WaitUntilWithTimeout(()=>	LefHealth<=0,"LefHealth<=0",15f);
			yield return SerializeAndDeserialize();
			Assert.That(Lef != null);
			Assert.That(Lef.dead);
			Assert.That(Lef.GetComponent<DeathController>()!=null);
		}





		/// <summary>
		/// Spawns a slime at (5,5), puts it in the enemy faction, activates it and returns its
		/// actor. Every slime lands on one spot, which is what the visibility and trespasser counts
		/// in the tests expect.
		/// </summary>
		ActorCC CreateSlime()
		{
			var newSlime = objectFactory.Create("Slime", 5, 5);
			var newSlimeActor = newSlime.GetComponent<ActorCC>();
			newSlimeActor.SetFaction(Faction.Enemy);
			newSlimeActor.Activate();
			return newSlimeActor;
		}
	}
}
