// Stand-in for the Unity engine's static services: Time (simulated clock), Random, Debug, Application, Input (+KeyCode),
// Screen, Cursor (+CursorMode), QualitySettings, ScreenCapture.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime;
        internal static float s_Delta = EngineHost.FrameStep, s_Scale = 1f, s_FixedDelta = 0.02f;
        internal static int s_Frame;
        static bool s_InFixed;

        public static float time => (float)(s_InFixed ? s_FixedTime : s_Time);
        public static float deltaTime => s_InFixed ? s_FixedDelta : s_Delta;
        public static float unscaledDeltaTime => EngineHost.FrameStep;
        public static float unscaledTime => (float)s_Unscaled;
        /// <summary>
        /// This follows the simulated unscaled clock, while Unity's realtimeSinceStartup reads real
        /// elapsed time.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static float timeScale { get => s_Scale; set => s_Scale = Math.Max(0f, value); }
        public static float fixedDeltaTime { get => s_FixedDelta; set => s_FixedDelta = Math.Max(0.0001f, value); }
        public static int frameCount => s_Frame;
        public static int renderedFrameCount => s_Frame;

        internal static void BeginFrame() { s_Delta = EngineHost.FrameStep * s_Scale; s_Time += s_Delta; s_Unscaled += EngineHost.FrameStep; }
        internal static bool NextFixedStep()
        {
            if (s_FixedTime + s_FixedDelta > s_Time + 1e-6) return false;
            s_FixedTime += s_FixedDelta; s_InFixed = true;
            return true;
        }
        internal static void EndFixed() => s_InFixed = false;
        internal static void Reset() { s_Time = s_Unscaled = s_FixedTime = 0; s_Scale = 1f; s_FixedDelta = 0.02f; s_Delta = EngineHost.FrameStep; s_Frame = 0; s_InFixed = false; }
    }

    // Xorshift128, seeded like Unity's InitState; value is in [0, 1] inclusive, Range(int, int) excludes max.
    public class Random
    {
        static uint s0, s1, s2, s3;
        static Random() => InitState(0);

        public static void InitState(int seed)
        {
            s0 = (uint)seed; s1 = s0 * 1812433253u + 1; s2 = s1 * 1812433253u + 1; s3 = s2 * 1812433253u + 1;
        }
        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            return s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
        }
        public static float value => (Next() & 0x7FFFFF) / 8388607f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return max > min ? min + (int)(Next() % (uint)(max - min)) : min - (int)(Next() % (uint)(min - max));
        }
    }

    public class Debug
    {
        public static void Log(object message) => Emit(LogType.Log, Text(message));
        public static void LogWarning(object message) => Emit(LogType.Warning, Text(message));
        public static void LogError(object message) => Emit(LogType.Error, Text(message), "\n" + new StackTrace(1, true));
        public static void LogException(Exception exception) => Emit(LogType.Exception, exception?.ToString() ?? "Null");

        static string Text(object m) => m == null ? "Null" : m is Object o && o == null ? "null" : m.ToString();
        static void Emit(LogType type, string text, string stack = "")
        {
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            EngineHost.RaiseLog(type, text + stack);
        }
    }

    public class Application
    {
        static string s_Found;
        public static string dataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_ASSETS_PATH");
                if (!string.IsNullOrEmpty(env)) return env;
                s_Found ??= Search(Directory.GetCurrentDirectory()) ?? Search(AppContext.BaseDirectory);
                return s_Found ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            }
        }
        static string Search(string dir)
        {
            for (var d = dir == null ? null : new DirectoryInfo(dir); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets"))) return Path.Combine(d.FullName, "Assets");
            return null;
        }
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                var env = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
                var p = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "game-persistent") : env;
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>
        /// A fixed "1.0" here, while Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static void Quit() => EngineHost.QuitRequested = true;
        /// <summary>
        /// Only logs the address, while Unity opens it in the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    public enum KeyCode { None = 0, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306 }

    // State set by the host through EngineHost; button/key presses and mouse edges hold for one frame. Unknown names read false.
    public class Input
    {
        internal static readonly HashSet<string> s_Pending = new HashSet<string>();
        internal static readonly List<(string name, bool down)> s_KeyEvents = new List<(string, bool)>();
        static readonly HashSet<string> s_Down = new HashSet<string>(), s_KeysHeld = new HashSet<string>();
        internal static Vector3 s_Mouse;
        internal static readonly List<(int button, bool down)> s_MouseEvents = new List<(int, bool)>();
        static readonly HashSet<int> s_Held = new HashSet<int>(), s_MDown = new HashSet<int>(), s_MUp = new HashSet<int>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static Vector3 mousePosition => s_Mouse;
        public static bool GetButton(string buttonName) => buttonName != null && (s_Down.Contains(buttonName) || s_KeysHeld.Contains(buttonName));
        public static bool GetButtonDown(string buttonName) => buttonName != null && s_Down.Contains(buttonName);
        public static bool GetKey(KeyCode key) => GetButton(key.ToString());
        public static bool GetMouseButton(int button) => s_Held.Contains(button);
        public static bool GetMouseButtonDown(int button) => s_MDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => s_MUp.Contains(button);
        public static float GetAxis(string axisName) => axisName != null && s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static bool anyKeyDown => s_Down.Count > 0 || s_MDown.Count > 0;

        internal static void BeginFrame()
        {
            s_Down.UnionWith(s_Pending); s_Pending.Clear();
            // A held key is down on its first frame only and stays held until released.
            foreach (var (name, down) in s_KeyEvents)
                if (!down) s_KeysHeld.Remove(name);
                else if (s_KeysHeld.Add(name)) s_Down.Add(name);
            s_KeyEvents.Clear();
            var seen = new HashSet<int>();
            for (int i = 0; i < s_MouseEvents.Count; i++)
            {
                var (b, down) = s_MouseEvents[i];
                if (!seen.Add(b)) continue;
                s_MouseEvents.RemoveAt(i--);
                if (down && s_Held.Add(b)) s_MDown.Add(b);
                else if (!down && s_Held.Remove(b)) s_MUp.Add(b);
            }
        }
        internal static void EndFrame() { s_Down.Clear(); s_MDown.Clear(); s_MUp.Clear(); s_Axes.Clear(); }
        internal static void Reset() { EndFrame(); s_Pending.Clear(); s_KeyEvents.Clear(); s_KeysHeld.Clear(); s_MouseEvents.Clear(); s_Held.Clear(); s_Mouse = Vector3.zero; }
    }

    public class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080 screen in this stub, while Unity reports the current resolution.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorMode { Auto, ForceSoftware }

    public class Cursor
    {
        /// <summary>
        /// An empty body: the cursor never changes here, unlike Unity.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public class QualitySettings
    {
        static int s_Level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => s_Level = index;
        public static int GetQualityLevel() => s_Level;
    }

    public class ScreenCapture
    {
        /// <summary>
        /// Writes no file, while Unity saves a PNG screenshot under the given name.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize = 1) { }
    }
}
