// Stand-in for the Unity player: registers the scenes' builders, loads the first scene and runs the frame loop headless,
// with the keyboard and mouse read as lines from a file or standard input.
using System;
using System.Collections.Generic;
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
            case "hold": EngineHost.HoldButton(arg, true); break;
            case "release": EngineHost.HoldButton(arg, false); break;
            case "wheel": EngineHost.ScrollWheel(float.Parse(arg, Inv)); break;
            case "mouse":
                var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, Inv)).ToArray();
                EngineHost.SetMousePosition(new Vector3(xy[0], xy[1], 0));
                break;
            case "down": EngineHost.SetMouseButton(int.Parse(arg, Inv), true); break;
            case "up": EngineHost.SetMouseButton(int.Parse(arg, Inv), false); break;
            case "wait": return Time.unscaledTime + float.Parse(arg, Inv);
            case "click":
                var m = Regex.Match(arg, @"^(.+?)\s+(\d+)$");
                int nth = m.Success ? int.Parse(m.Groups[2].Value, Inv) : 1;
                if (m.Success) arg = m.Groups[1].Value;
                var target = Find(arg).ElementAtOrDefault(nth - 1);
                if (target == null) Console.WriteLine($"Player: no active UI element named '{arg}'{(nth > 1 ? $" (number {nth})" : "")}.");
                else if (!UIHost.Click(target)) Console.WriteLine($"Player: '{arg}' did not take the click.");
                break;
            default: Console.WriteLine("Player: unknown input line: " + line); break;
        }
        return 0;
    }

    // The shown GameObjects with that name; else (the game builds many buttons in code, all alike) the shown buttons whose
    // label, rich-text tags removed, begins with it; else the shown buttons with the icon of that name. Shown: not scaled to
    // zero (as hidden info panels are) and its nearest GraphicRaycaster enabled. In hierarchy order: roots as created,
    // then depth-first in sibling order.
    static List<GameObject> Find(string name)
    {
        var all = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
            .SelectMany(t => t.GetComponentsInChildren<RectTransform>()).Select(t => t.gameObject).Where(Shown).ToList();
        var buttons = all.Where(g => g.GetComponent<WelmeraButton>() != null).ToList();
        var found = all.Where(g => g.name == name).ToList();
        if (found.Count == 0) found = buttons.Where(g => g.GetComponentsInChildren<TextMeshProUGUI>().Any(t => Regex.Replace(t.text ?? "", "<[^>]*>", "").StartsWith(name))).ToList();
        if (found.Count == 0) found = buttons.Where(g => g.GetComponentsInChildren<UnityEngine.UI.RawImage>().Any(i => string.Equals(i.texture?.name, name, StringComparison.OrdinalIgnoreCase))).ToList();
        return found;
    }

    static bool Shown(GameObject g)
    {
        var raycaster = g.GetComponentInParent<UnityEngine.UI.GraphicRaycaster>();
        for (var t = g.transform; t != null; t = t.parent) if (t.localScale == Vector3.zero) return false;
        return raycaster == null || raycaster.enabled;
    }
}
