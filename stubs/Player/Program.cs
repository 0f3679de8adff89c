// Stand-in for the Unity player: registers the scenes' builders, loads the first scene and runs the frame loop headless.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : Scenes.MainMenu;
        float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 10f;
        Scenes.Register();
        SceneManager.LoadScene(scene);
        EngineHost.RunSeconds(seconds);
        Console.WriteLine($"Player: stopped after {Time.time:F1} s of game time, frame {Time.frameCount}.");
        return 0;
    }
}
