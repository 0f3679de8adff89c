/*
 * Zenject installer for the main scene: publishes its container to ExtInjection, applies the
 * shared bindings for Bind.SceneMain, then binds scene objects and the map.
 */
using Signal;
using UnityEngine;
using Zenject;
using VolumetricFogAndMist;

public class SceneInstaller : MonoInstaller<SceneInstaller>
{
    public override void InstallBindings()
    {
        // This is set before any binding, so static injection through ExtInjection, as used by
        // deserialized actions, goes to this scene's container.
        ExtInjection.activeContainer = Container;
        GeneralDependencies.GeneralBindings(Container, Bind.SceneMain);
        BindSceneCCs();
    }

    private void BindSceneCCs()
    {
        // GlobalInfo may already be bound by the scene loader; binding it twice would make its
        // resolution ambiguous.
        if (!Container.HasBinding<GlobalInfo>())
        {
            Container.Bind<GlobalInfo>().FromNew().AsSingle();
        }
        // Without AsSingle the getter runs on each resolve and reads the Camera component from the
        // resolved CameraController.
        Container.Bind<Camera>().FromResolveGetter((CameraController cc) => cc.gameObject.GetComponent<Camera>());
        Container.Bind<Canvas>().FromComponentInHierarchy().AsSingle();
        Container.Bind<ShaderInfo>().FromResolveGetter((MapInfo mi) => mi.CI<ShaderInfo>()).AsSingle();
        Container.Bind<VolumetricFog>().FromResolveGetter((DayNight d) => d.fogAndMist).AsSingle();
        Container.Bind<AbstractMapGenerator>().To<MapGenerator>().FromComponentInNewPrefabResource("mapgenerator/MapGeneratorFlatIsland").AsSingle();
        // AsSingle means the dispatcher runs once, and ShaderInfo and MapSizeInfo are then read
        // from that same MapInfo.
        Container.Bind<MapInfo>().FromMethod((_) => Container.Instantiate<MapInfoDispatcher>().CreateGlobalOrSkirmishOrTestMap()).AsSingle();
        Container.Bind<MapSizeInfo>().FromResolveGetter((MapInfo mi) => mi.CI<MapSizeInfo>()).AsSingle();
    }
}
