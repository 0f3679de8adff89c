// Replacement for Zenject: MonoInstaller, SceneContext (runs installers, NonLazy bindings, scene injection) and ZenjectSceneLoader.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public abstract class MonoInstallerBase : MonoBehaviour
    {
        [Inject] DiContainer container;

        protected DiContainer Container => container;

        public virtual void InstallBindings() => throw new NotImplementedException(GetType().Name + ".InstallBindings");
    }

    public class MonoInstaller : MonoInstallerBase { }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    /// <summary>
    /// A scene's container. Run(): a new DiContainer (with ZenjectSceneLoader), the extra bindings handed over by
    /// ZenjectSceneLoader, each installer (the Installers list, then MonoInstallers on this GameObject) injected and
    /// installed, the NonLazy bindings created, then the scene's MonoBehaviours present when Run began injected, unless
    /// already injected. Runs in Awake when autoRun is set (as Unity does), or when the host calls Run.
    /// </summary>
    public class SceneContext : MonoBehaviour
    {
        public bool autoRun = true;
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        void Awake()
        {
            if (autoRun) Run();
        }

        public void Run()
        {
            if (Container != null) throw new ZenjectException("SceneContext has already run");
            var queue = DiContainer.SceneMonoBehaviours();
            Container = CreateContainer();
            ZenjectSceneLoader.TakeExtraBindings()?.Invoke(Container);
            foreach (var installer in Installers.Concat(GetComponents<MonoInstaller>()).Where(i => i != null).Distinct().ToList())
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            Container.ResolveRoots();
            Container.InjectAll(queue);
        }

        internal static DiContainer CreateContainer()
        {
            var container = new DiContainer();
            container.Bind<ZenjectSceneLoader>().AsSingle();
            return container;
        }
    }

    /// <summary>Loads a scene through SceneManager; each call's extraBindings run on the container of the first SceneContext that runs in the scene this call loads, before its installers.</summary>
    public class ZenjectSceneLoader
    {
        static Action<DiContainer> pending;

        internal static Action<DiContainer> TakeExtraBindings()
        {
            var p = pending;
            pending = null;
            return p;
        }

        internal static void Clear() => pending = null;

        public void LoadScene(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single, Action<DiContainer> extraBindings = null)
            => SceneManager.LoadScene(sceneName, loadMode, () => pending = extraBindings);

        public AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single, Action<DiContainer> extraBindings = null)
            => SceneManager.LoadSceneAsync(sceneName, loadMode, () => pending = extraBindings);
    }
}
