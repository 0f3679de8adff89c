// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are lists of root objects built by builders the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        public string name;
        public bool loaded = true;
    }

    public struct Scene
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name => m_Data?.name;
        public bool isLoaded => m_Data != null && m_Data.loaded;
        public bool IsValid() => m_Data != null;
        public GameObject[] GetRootGameObjects()
        {
            var d = m_Data;
            // An invalid scene gives an empty array in this stub, unlike Unity, which throws an
            // ArgumentException for an invalid scene.
            return EngineHost.SceneObjects().Where(g => d != null && g.m_Scene == d && g.m_Transform.m_Parent == null).ToArray();
        }
    }

    public class SceneManager
    {
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Action> s_Queue = new List<Action>();
        static readonly Queue<Action> s_AsyncQueue = new Queue<Action>();
        static SceneData s_Active, s_Loading;
        internal static readonly SceneData Persistent = new SceneData { name = "DontDestroyOnLoad" };
        static SceneManager() => Reset();

        internal static SceneData CreationScene => s_Loading ?? s_Active;
        static string Normalize(string n) => n == null ? "" : Path.GetFileNameWithoutExtension(n.Replace('\\', '/').TrimEnd('/').Split('/').Last());
        internal static void Register(string name, Action build) => s_Builders[Normalize(name)] = build;

        // Outside a frame LoadScene runs at once; inside a frame (as Unity does) it takes effect at the end of that frame.
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode, null);

        // prepare runs just before this load builds its scene (the Zenject stand-in hands this load's extra bindings over there).
        internal static void LoadScene(string sceneName, LoadSceneMode mode, Action prepare)
        {
            Action load = () => { prepare?.Invoke(); Load(sceneName, mode, null); };
            if (EngineHost.InStep) s_Queue.Add(load); else load();
        }
        internal static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode, Action prepare)
        {
            var op = new AsyncOperation();
            s_AsyncQueue.Enqueue(() => { prepare?.Invoke(); Load(sceneName, mode, op); });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            s_AsyncQueue.Enqueue(() => { Unload(scene.m_Data); op.isDone = true; });
            return op;
        }
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static Scene GetSceneByName(string name) { var n = Normalize(name); return new Scene(s_Loaded.FirstOrDefault(s => s.name == n)); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || !s_Loaded.Contains(scene.m_Data)) return false;
            s_Active = scene.m_Data;
            return true;
        }

        static void Load(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            var n = Normalize(sceneName);
            if (!s_Builders.TryGetValue(n, out var build))
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            else
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var g in EngineHost.SceneObjects().Where(g => g.m_Transform.m_Parent == null && g.m_Scene != Persistent).ToArray()) EngineHost.DestroyNow(g);
                    foreach (var s in s_Loaded) s.loaded = false;
                    s_Loaded.Clear();
                }
                var sd = new SceneData { name = n };
                s_Loaded.Add(sd);
                if (mode == LoadSceneMode.Single) s_Active = sd;
                var prev = s_Loading; s_Loading = sd;
                try { build?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
                finally { s_Loading = prev; }
            }
            // A scene with no registered builder still marks the operation done here, while
            // Unity's LoadSceneAsync returns null for a scene that is not in the build settings.
            if (op != null) op.isDone = true;
        }

        static void Unload(SceneData d)
        {
            if (d == null || !s_Loaded.Contains(d)) return;
            foreach (var g in EngineHost.SceneObjects().Where(g => g.m_Transform.m_Parent == null && g.m_Scene == d).ToArray()) EngineHost.DestroyNow(g);
            d.loaded = false;
            s_Loaded.Remove(d);
            // Unloading the last loaded scene succeeds here and puts a new empty "Main" scene in
            // its place, while Unity refuses to unload the last loaded scene.
            if (s_Active == d) { s_Active = s_Loaded.FirstOrDefault() ?? new SceneData { name = "Main" }; if (!s_Loaded.Contains(s_Active)) s_Loaded.Add(s_Active); }
        }

        // As in Unity, asynchronous operations finish in order, one a frame, so a loaded scene's objects start
        // before the next load replaces them.
        internal static void ProcessQueued()
        {
            RunQueue();
            if (s_AsyncQueue.Count > 0) { s_AsyncQueue.Dequeue()(); RunQueue(); }
        }

        static void RunQueue()
        {
            while (s_Queue.Count > 0)
            {
                var ops = s_Queue.ToArray();
                s_Queue.Clear();
                foreach (var a in ops) a();
            }
        }

        internal static void Reset()
        {
            s_Queue.Clear(); s_AsyncQueue.Clear(); s_Loaded.Clear(); s_Loading = null;
            s_Active = new SceneData { name = "Main" };
            s_Loaded.Add(s_Active);
        }
    }
}
