// Stand-in for the Unity player's scenes: each builder creates the objects that scene would hold.
using UnityEngine;
using Zenject;

public static class Scenes
{
    public const string MainMenu = "Scenes/MainMenu/MainMenu";
    public const string MainScene = "Scenes/MainScene/MainScene";
    public const string WorldMap = "Scenes/WorldMapScreen/WorldMapScreen";

    public static void Register()
    {
        EngineHost.RegisterScene(MainMenu, () => { });
        EngineHost.RegisterScene(MainScene, () => { });
        EngineHost.RegisterScene(WorldMap, () => { });
    }
}
