// Stand-in for Unity's test runner: Zenject's ZenjectIntegrationTestFixture (a fresh scene and container per test).
using System.Collections.Generic;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using UnityEngine;
using UnityEngine.TestTools;

namespace Zenject
{
    /// <summary>
    /// PreInstall: the engine is reset (empty scene) and a new container made; the test adds bindings; PostInstall: the
    /// NonLazy bindings are created, the scene's MonoBehaviours present at PreInstall injected, then the fixture itself.
    /// TearDown destroys every scene object. Errors logged from SetUp to TearDown fail the test.
    /// </summary>
    public abstract class ZenjectIntegrationTestFixture
    {
        DiContainer container;
        List<MonoBehaviour> sceneQueue;
        bool hasStartedInstall, hasEndedInstall;

        protected DiContainer Container
        {
            get
            {
                if (container == null) throw new ZenjectException("Container is available only after PreInstall()");
                return container;
            }
        }

        [SetUp]
        public void Setup()
        {
            hasStartedInstall = hasEndedInstall = false;
            container = null;
            LogWatch.Stop();
            LogWatch.Start();
        }

        protected void PreInstall()
        {
            if (hasStartedInstall) throw new ZenjectException("PreInstall called twice");
            hasStartedInstall = true;
            EngineHost.Reset();
            ZenjectSceneLoader.Clear();
            sceneQueue = DiContainer.SceneMonoBehaviours();
            container = SceneContext.CreateContainer();
        }

        protected void PostInstall()
        {
            if (!hasStartedInstall) throw new ZenjectException("PostInstall called before PreInstall");
            if (hasEndedInstall) throw new ZenjectException("PostInstall called twice");
            hasEndedInstall = true;
            container.ResolveRoots();
            container.InjectAll(sceneQueue);
            container.Inject(this);
        }

        [TearDown]
        public void TearDown()
        {
            var error = LogWatch.Stop();
            try
            {
                if (TestContext.CurrentContext.Result.Outcome.Status == TestStatus.Passed)
                {
                    Assert.That(hasStartedInstall, "PreInstall() was not called");
                    Assert.That(hasEndedInstall, "PostInstall() was not called");
                    if (error != null) Assert.Fail("Error logged during SetUp or TearDown: " + error);
                }
            }
            finally
            {
                EngineHost.Reset();
                ZenjectSceneLoader.Clear();
                container = null;
                sceneQueue = null;
            }
        }
    }
}
