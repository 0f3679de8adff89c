/*
 * Base fixture for map tests. Each test gets a freshly built map in a Zenject container. SetUp
 * makes the general game bindings, binds an empty map of mapsize, and adds the disabled scene
 * controllers. It then injects, runs map generation to completion and builds the navmesh. Helpers
 * spawn objects, wait on actor tasks, and round-trip the game state through JSON. TearDown checks
 * repository consistency and clears the world, asserting nothing is left registered.
 */
using System.Collections;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.AI;
using Zenject;
using UniRx;

namespace Tests {
    public abstract class AbstractMapBasedTest : ZenjectIntegrationTestFixture {

        [Inject] protected TileManager tileManager;
        [Inject] protected TileFactoryFromMapGeneration tileFactory;
        [Inject] protected ObjectFactory objectFactory;
        [Inject] protected ObjectTypeRepo objectTypeRepo;
        [Inject] protected TagRepo tagRepo;
        [Inject] private MetaRepositoryRegistrationService metaRepository;
        [Inject] protected Signal.ClearWorldRequest clearWorld;
        [Inject] protected RepositoryChecker repositoryChecker;
        [Inject] LocalNavMeshBuilder localNavMeshBuilder;
        [Inject] protected ReactiveCollection<ActorCC> actors;

        /// <summary>
        /// Read only when MapSizeInfo is resolved, so a subclass can change it before injection.
        /// </summary>
        protected int mapsize = 10;

        protected Tile Tile33 => tileManager.Get(3, 3);
        protected Tile Tile53 => tileManager.Get(5, 3);
        protected Tile Tile54 => tileManager.Get(5, 4);
        protected Tile Tile55 => tileManager.Get(5, 5);
        protected Tile Tile56 => tileManager.Get(5, 6);

        /// <summary>
        /// Single throws unless exactly one tagged object or matching actor exists. Tests using
        /// these assume one such entity.
        /// </summary>
        protected GameObject Logbert => tagRepo.Items.Single();
        protected ActorCC Lef => actors.Where(a => a.type.name == "SettlerMale").Single();
        protected ActorCC Slimebert => actors.Where(a => a.type.name == "Slime").Single();
        protected T LefAction<T>() where T : Actions.AbstractAction {
            return Lef.workSystem.task?.actions.FirstOrDefault(a => a is T) as T;
        }

        /// <summary>
        /// Gives -1 when there is no unique settler or it has no HitpointCC.
        /// </summary>
        protected float LefHealth=>Lef?.GetComponent<HitpointCC>()?.HealthPercentage ?? -1;


        int phase;
        protected virtual void SetupMap() {
            Container.Bind<MapInfo>().FromMethod(_ => Container.Instantiate<MapInfoDispatcher>().CreateEmptyMap()).AsSingle();
            Container.Bind<MapSizeInfo>().FromMethod(_ => {
                    var msi = new MapSizeInfo();
                    msi.Size = mapsize;
                    return msi;
                }).AsSingle();
                Container.Bind<GlobalInfo>().FromNew().AsSingle();
                Container.Bind<AbstractMapGenerator>().To<TestMapGenerator>().FromNewComponentOnNewGameObject().AsSingle();
        }

        [SetUp]
        public void SetUp() {
            // all settings classes are handled like usual. thus the gamestate should be injected into Zenject through PreInstall.
            PreInstall();

            // Points ExtInjection at this test's container before anything resolves.
            ExtInjection.activeContainer = Container;

            GeneralDependencies.GeneralBindings(Container, 9);

            SetupMap();

            // one audiolistener is necessary, since the audio players ask injection to provide global settings for volume.
            Container.Bind<AudioListener>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<Camera>().FromNewComponentOnNewGameObject().AsSingle();
            var scene = new GameObject("Scene");
            scene.AddComponent<LinkOverlayToggler>();
            // Added disabled so they are present for lookup without running their per-frame
            // updates.
            scene.AddComponent<DayNight>().enabled = false;
            scene.AddComponent<WeatherController>().enabled = false;
            scene.AddComponent<CameraController>().enabled = false;
            scene.AddComponent<WorldController>().enabled = false;
            scene.AddComponent<WinLossTracker>();
            Container.Bind<ShaderInfo>().FromResolveGetter((MapInfo mi) => mi.CI<ShaderInfo>()).AsSingle();

            // injection can only take place if all dependencies are available (thats what the previous lines do)
            PostInstall();

            // prepare the map by running the generation to completion.
            Container.Resolve<ObjectMaterialCombiner>().Initialize();
            // The map builder is a coroutine-style enumerator. It is drained synchronously here,
            // so the map is complete before any test step.
            var it = tileFactory.BuildMap(false, true, false);
            while (it.MoveNext()) { }

            // Also asserts the navmesh has a point within 5 units of (1,0,1), failing setup early
            // if the map has no walkable area.
            UpdateNavMesh();

            phase = 0;

        }

        [TearDown]
        public void TearDownWorld() {


            // Runs before the world is cleared, so it checks the state the test left behind; it
            // also counts as the final phase.
            RunGeneralConsistencyTests();
            tagRepo.Clear();

            clearWorld.Fire();
            // After ClearWorldRequest every meta repository must be empty; a leftover entity fails
            // the test here.
            metaRepository.AssertEmpty();
            ReservedResources.Clear();


            LogTestComplete();
        }

        public void RunGeneralConsistencyTests() {
            repositoryChecker.Check();
            LogTestPhase();
        }

        void LogTestComplete() {
            Debug.Log($"Test finished ({GetType().Name}).");
        }

        void LogTestPhase() {
            // Phases are numbered from the reset in SetUp, one per RunGeneralConsistencyTests
            // call.
            phase++;
            Debug.Log($"Test phase {phase} complete. Consistency verified.");
        }

        void LogSerialization() {
            Debug.Log("Serialization/Deserialization complete.");
        }

        public IEnumerator CreateBonfire() {
            // Placed at (1,1) for the player. After two frames, that tile must be claimed by the
            // player faction.
            objectFactory.Create("bonfire", 1f, 1f, null, 0f, 0f, -1, Faction.Player);

            yield return null;
            yield return null;
            Assert.IsTrue(tileManager.Get(1, 1).faction == Faction.Player, "tileManager.Get(1,1).faction==Faction.Player");

        }

        public IEnumerator CreateTwoBonfires() {
            // Opposite corners of the default 10-size map, with distinct claim colors 1 and 2.
            var b1 = objectFactory.Create("bonfire", 1f, 1f, null, 0f, 0f, -1, Faction.Player);
            b1.GetComponent<ClaimCC>().SetColor(1);

            var b2 = objectFactory.Create("bonfire", 9f, 9f, null, 0f, 0f, -1, Faction.Player);
            b2.GetComponent<ClaimCC>().SetColor(2);
            yield return null;

        }





        public IEnumerator SerializeAndDeserialize() {
            var sr = Container.Instantiate<SerializableRepresentationOfGameState>();
            sr.Serialize();

            string stringrep = JsonUtility.ToJson(sr);

            sr = null;

            // The world is cleared between the two steps, so the restored state comes only from
            // the JSON string.
            clearWorld.Fire();

            sr = JsonUtility.FromJson<SerializableRepresentationOfGameState>(stringrep);
            // JsonUtility only fills serialized fields, so dependencies are injected before
            // Deserialize runs.
            Container.Inject(sr);

            yield return sr.Deserialize();

            yield return null;


            // Rebuilt because the restored objects can change walkable areas.
            UpdateNavMesh();

            LogSerialization();


        }


        public IEnumerator WaitForTaskCompletion<T>(ActorCC actor, float timeout = 10f)
            where T : Actions.AbstractAction {
            Assert.That(actor.workSystem.task != null);
            Assert.That(actor.workSystem.task.actions.Any(a => a is T));

            // Captured up front, so the wait watches this task even if the actor switches tasks;
            // it ends when the task has no action of type T left.
            var task = actor.workSystem.task;

            yield return new WaitUntilWithTimeout(
                () => task==null||task.actions.None(a => a is T),
                "WaitForTaskCompletion " + typeof(T),
                timeout);
        }
        public IEnumerator WaitForTaskGeneration(ActorCC actor) {
            // Requires the actor to be idle first, then allows 3 seconds for a task to appear.
            Assert.That(actor.workSystem.task == null);

            yield return new WaitUntilWithTimeout(
                () => actor.workSystem.task != null,
                "WaitForTaskGeneration", 3);
        }

        public void UpdateNavMesh(){
            localNavMeshBuilder.Init();
            NavMeshHit hit;
            // Area mask 1 limits the sample to the first navmesh area.
            var result = NavMesh.SamplePosition(new Vector3(1f, 0, 1f), out hit, 5f, 1);
            Assert.IsTrue(result, "nm");
        }

        public IEnumerator SetupSettlerAndNavmesh() {
            // Lef matches actor type "SettlerMale"; the assert confirms this prefab yields exactly
            // one.
            GameObject actor_go = objectFactory.Create("settlerMale", 1f, 1f, null, 0f, 0);
            ActorCC actor = actor_go.GetComponent<ActorCC>();
            actor.SetFaction(Faction.Player);
            actor.Activate();


            Assert.IsNotNull(Lef, "Lef");

            yield return null;
        }
    }
}
