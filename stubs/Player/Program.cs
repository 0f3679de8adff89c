// Stand-in for the Unity player: registers the scenes' builders, loads the first scene and runs the frame loop headless,
// with the keyboard and mouse read as lines from a file or standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : Scenes.MainMenu;
        float seconds = args.Length > 1 ? float.Parse(args[1], Inv) : 30f;
        TextReader input = args.Length > 2 ? File.OpenText(args[2]) : Console.IsInputRedirected ? Console.In : null;
        Scenes.Register();
        SceneManager.LoadScene(scene);
        float end = Time.unscaledTime + seconds, waitUntil = 0;
        bool loading = false;
        while (!EngineHost.QuitRequested && Time.unscaledTime < end - 1e-4f)
        {
            if (input != null && Time.unscaledTime >= waitUntil - 1e-4f)
            {
                string line = input.ReadLine();
                if (line == null) input = null;
                else waitUntil = Apply(line.Trim());
            }
            EngineHost.Step();
            bool now = Scenes.Loading != null && Scenes.Loading.gameObject.activeInHierarchy;
            if (loading && !now && Scenes.Loading != null) Console.WriteLine($"Player: loading screen closed at {Time.unscaledTime:F1} s.");
            loading = now;
        }
        Console.WriteLine($"Player: stopped after {Time.unscaledTime:F1} s of game time, frame {Time.frameCount}{(EngineHost.QuitRequested ? ", Application.Quit" : "")}.");
        return 0;
    }

    // Applies one input line before the next frame; returns the game time until which the next line waits.
    static float Apply(string line)
    {
        var w = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return 0;
        string arg = w.Length > 1 ? w[1].Trim() : "";
        Console.WriteLine("Player input: " + line);
        switch (w[0])
        {
            case "key": EngineHost.PressButton(arg); break;
            case "mouse":
                var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, Inv)).ToArray();
                EngineHost.SetMousePosition(new Vector3(xy[0], xy[1], 0));
                break;
            case "down": EngineHost.SetMouseButton(int.Parse(arg, Inv), true); break;
            case "up": EngineHost.SetMouseButton(int.Parse(arg, Inv), false); break;
            case "wait": return Time.unscaledTime + float.Parse(arg, Inv);
            case "click":
                var target = Find(arg);
                if (target == null) Console.WriteLine($"Player: no active UI element named '{arg}'.");
                else if (!UIHost.Click(target)) Console.WriteLine($"Player: '{arg}' did not take the click.");
                break;
            case "probe": Probe(); break;
            default: Console.WriteLine("Player: unknown input line: " + line); break;
        }
        return 0;
    }

    // The active GameObject with that name; else (the game builds many buttons in code, all alike) the active button whose
    // label, rich-text tags removed, begins with it; else the active button showing the icon of that name.
    static GameObject Find(string name)
    {
        var all = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToList();
        var buttons = all.Where(g => g.GetComponent<WelmeraButton>() != null).ToList();
        return all.FirstOrDefault(g => g.name == name)
            ?? buttons.FirstOrDefault(g => g.GetComponentsInChildren<TextMeshProUGUI>().Any(t => Regex.Replace(t.text ?? "", "<[^>]*>", "").StartsWith(name)))
            ?? buttons.FirstOrDefault(g => g.GetComponentsInChildren<UnityEngine.UI.RawImage>().Any(i => i.texture != null && i.texture.name == name));
    }

    static int Probes;
    static TileManager TM => UnityEngine.Object.FindObjectOfType<Zenject.SceneContext>().Container.Resolve<TileManager>();
    static void Probe()
    {
        var cam = Camera.main;
        var im = UnityEngine.Object.FindObjectOfType<InputManager>();
        Console.WriteLine($"PROBE cam {cam.transform.position} action {im?.currentAction?.GetType().Name} panel {ModalPanel.currentPanel?.name} cursor {MouseController.cursorpos}");
        foreach (var a in Faction.Player.All.Take(6))
            Console.WriteLine($"PROBE settler {a.name} at {a.transform.position} screen {cam.WorldToScreenPoint(a.transform.position)}");
        var p0 = Faction.Player.All.FirstOrDefault()?.transform.position ?? Vector3.zero;
        foreach (var go in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => ExtGameObject.CanBeMined(g))
                     .OrderBy(g => (g.transform.position - p0).sqrMagnitude).Take(8))
            Console.WriteLine($"PROBE mineable {go.name} at {go.transform.position} screen {cam.WorldToScreenPoint(go.transform.position)} job {go.GetComponent<MiningJobCC>() != null}");
        if (Probes++ == 0)
            for (int y = 26; y <= 40; y += 2) Console.WriteLine("PROBE row " + y + ": " + string.Join(" ", Enumerable.Range(14, 16).Select(x => {
                var t = UnityEngine.Object.FindObjectOfType<WorldController>() != null ? TM.Get(x, y) : null;
                var sp = cam.WorldToScreenPoint(new Vector3(x, 0, y));
                return $"{x}:{(t == null ? "?" : t.type.BuildableGround ? (t.stuffOnTile.Count == 0 ? "." : "o") : "~")}{(t?.faction == Faction.Player ? "P" : "")}({sp.x:F0},{sp.y:F0})";
            })));
        else
            for (int y = 20; y <= 40; y++) Console.WriteLine("PROBE map " + y + ": " + string.Join("", Enumerable.Range(8, 36).Select(x => {
                var t = TM.Get(x, y);
                return t == null ? " " : t.faction == Faction.Player ? (t.stuffOnTile.Count == 0 ? "P" : "Q") : t.type.BuildableGround ? (t.stuffOnTile.Count == 0 ? "." : "o") : "~";
            })));
        foreach (var go in UnityEngine.Object.FindObjectsOfType<ClaimCC>())
            Console.WriteLine($"PROBE claim {go.name} at {go.transform.position}");
        foreach (var z in UnityEngine.Object.FindObjectsOfType<ZoneCC>())
            Console.WriteLine($"PROBE zone {z.name} {z.GetType().Name} tiles {z.tiles.Count} stuff {string.Join(",", z.tiles.SelectMany(t => t.stuffOnTile).Select(g => g.name))}");
        Console.WriteLine($"PROBE miningjobs {UnityEngine.Object.FindObjectsOfType<MiningJobCC>().Length}: {string.Join(",", UnityEngine.Object.FindObjectsOfType<MiningJobCC>().Select(m => m.name + m.transform.position))}");
        foreach (var a in Faction.Player.All.Take(6))
            Console.WriteLine($"PROBE task {a.name} {a.transform.position} {a.workSystem?.currentTask?.name} {a.workSystem?.task?.GetType().Name}");
        foreach (var c in UnityEngine.Object.FindObjectsOfType<ConstructionJobCC>())
            Console.WriteLine($"PROBE construction {c.name} at {c.transform.position}");
        Console.WriteLine("PROBE buttons " + string.Join(",", UnityEngine.Object.FindObjectsOfType<WelmeraButton>().Where(b => b.GetComponentInParent<BuildPanel>() != null).Select(b => b.name + "[" + string.Join("/", b.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text)) + "|" + string.Join("/", b.GetComponentsInChildren<UnityEngine.UI.RawImage>().Select(r => r.texture?.name)) + "]")));
    }
}
