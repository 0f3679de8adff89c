using UnityEngine;
using Zenject;
using Signal;

/// <summary>
/// World map scene: it uses its own shared-bindings number and binds only the camera and the
/// canvas.
/// </summary>
public class WorldMapSceneInstaller : MonoInstaller<SceneInstaller>
{
    public override void InstallBindings()
    {
        ExtInjection.activeContainer = Container;
        // The mask selects this scene's set of shared bindings; SceneInstaller passes Bind.SceneMain.
        GeneralDependencies.GeneralBindings(Container, Bind.SceneWorldMap);
        BindSceneCCs();
    }

    private void BindSceneCCs()
    {
        Container.Bind<Camera>().FromResolveGetter((CameraController cc) => cc.gameObject.GetComponent<Camera>());
        Container.Bind<Canvas>().FromComponentInHierarchy().AsSingle();
    }
}
