/*
 * Installs the menu scene's bindings. It records the container for ExtInjection and adds the
 * shared bindings for the menu scene. It then binds map services to fixed diorama values:
 * DioramaMapGenerator as the map generator, an empty MapInfo, a MapSizeInfo of DioramaSize and the
 * scene's Canvas.
 */
using Zenject;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using System;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class MainMenuSceneInstaller : MonoInstaller<MainMenuSceneInstaller>
{
    public override void InstallBindings()
    {
        ExtInjection.activeContainer = Container;

        GeneralDependencies.GeneralBindings(this.Container, Bind.SceneMenu);

        BindMap();
    }

    void BindMap()
    {
        Container.Bind<AbstractMapGenerator>().To<DioramaMapGenerator>().FromComponentInHierarchy();

        // The MapInfo is built on first resolve by a freshly instantiated MapInfoDispatcher, and
        // AsSingle keeps that one result.
        Container.Bind<MapInfo>().FromMethod(_ => Container.Instantiate<MapInfoDispatcher>().CreateEmptyMap()).AsSingle();

        Container.Bind<MapSizeInfo>().FromMethod(_ => new MapSizeInfo { Size = DioramaMapGenerator.DioramaSize }).AsSingle();

        Container.Bind<Canvas>().FromComponentInHierarchy().AsSingle();
    }
}
