// Stand-in for the Unity engine's native player loop: the frame loop, message dispatch, destroy queue, object registry and host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class EngineHost
    {
        public const float FrameStep = 1f / 60f;
        public static event Action Updating;
        public static event Action FrameEnded;
        public static event Action<LogType, string> LogMessage;
        public static bool QuitRequested { get; internal set; }

        internal static int HierarchyVersion, FrameIndex;
        internal static bool InStep;
        static readonly Dictionary<int, WeakReference<Object>> s_Ids = new Dictionary<int, WeakReference<Object>>();
        static int s_IdPrune = 1024;
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_PendingStart = new List<Component>(), s_Updaters = new List<Component>(), s_Gui = new List<Component>(), s_Fixed = new List<Component>(), s_Cameras = new List<Component>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly HashSet<Object> s_Queued = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        static bool s_Dirty;

        // ---- host API ----
        public static void Step()
        {
            if (InStep) throw new InvalidOperationException("EngineHost.Step is not re-entrant");
            InStep = true;
            try
            {
                FrameIndex++;
                Time.BeginFrame();
                Input.BeginFrame();
                RunStarts();
                while (Time.NextFixedStep())
                {
                    RunStarts();
                    Run(s_Fixed, m => m.FixedUpdate);
                }
                Time.EndFixed();
                RunStarts();
                // No LateUpdate pass follows here, whereas Unity calls LateUpdate on every active,
                // enabled behaviour once Update and the yield-null coroutines of the frame have
                // run.
                Run(s_Updaters, m => m.Update);
                Raise(Updating);
                Scheduler.Resume(false);
                Render();
                Run(s_Gui, m => m.OnGUI); // after rendering, as in Unity; GUI draws nothing
                Scheduler.Resume(true);
                Raise(FrameEnded);
                ProcessDestroys();
                SceneManager.ProcessQueued();
                ProcessDestroys();
                Compact();
            }
            finally { InStep = false; Input.EndFrame(); Time.s_Frame++; }
        }

        public static void RunSeconds(float gameSeconds)
        {
            double target = Time.s_Time + gameSeconds, utarget = Time.s_Unscaled + gameSeconds;
            while (!QuitRequested && Time.s_Time < target - 1e-6 && !(Time.timeScale <= 0 && Time.s_Unscaled >= utarget - 1e-6)) Step();
        }

        public static void Reset()
        {
            foreach (var g in s_Objects.Where(g => g.m_Transform.m_Parent == null).ToArray()) DestroyNow(g);
            Resources.Reset();
            s_Objects.Clear(); s_PendingStart.Clear(); s_Updaters.Clear(); s_Gui.Clear(); s_Fixed.Clear(); s_Cameras.Clear(); s_PendingDestroy.Clear(); s_Queued.Clear();
            Scheduler.Reset();
            SceneManager.Reset();
            Time.Reset(); Input.Reset(); Random.InitState(0);
            QuitRequested = false;
            HierarchyVersion++;
        }

        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);
        public static Coroutine StartCoroutine(IEnumerator routine) => Scheduler.Start(routine ?? throw new ArgumentNullException(nameof(routine)), null);
        public static void StopAllHostCoroutines() => Scheduler.StopHost();

        public static Object FindObjectByInstanceID(int id) =>
            s_Ids.TryGetValue(id, out var w) && w.TryGetTarget(out var o) && !o.m_Destroyed ? o : null;

        public static void PressButton(string nameOrKeyCode) => Input.s_Pending.Add(nameOrKeyCode);
        /// <summary>Holds a key or button down from the next frame until it is released (down false).</summary>
        public static void HoldButton(string nameOrKeyCode, bool down) => Input.s_KeyEvents.Add((nameOrKeyCode, down));
        /// <summary>The "Mouse ScrollWheel" axis reads delta for the next frame.</summary>
        public static void ScrollWheel(float delta) => Input.s_Axes["Mouse ScrollWheel"] = delta;
        public static void SetMousePosition(Vector3 screenPos) => Input.s_Mouse = screenPos;
        public static void SetMouseButton(int button, bool down) => Input.s_MouseEvents.Add((button, down));

        // ---- registry ----
        internal static void Register(Object o)
        {
            if (s_Ids.Count >= s_IdPrune)
            {
                foreach (var k in s_Ids.Where(p => !p.Value.TryGetTarget(out var x) || x.m_Destroyed).Select(p => p.Key).ToList()) s_Ids.Remove(k);
                s_IdPrune = Math.Max(1024, s_Ids.Count * 2);
            }
            s_Ids[o.m_Id] = new WeakReference<Object>(o);
        }
        internal static void AddGameObject(GameObject g) => s_Objects.Add(g);
        internal static IEnumerable<GameObject> SceneObjects() { for (int i = 0; i < s_Objects.Count; i++) if (!s_Objects[i].m_Destroyed) yield return s_Objects[i]; }

        internal static void Track(Component c)
        {
            var m = c.m_Msgs = Messages.For(c.GetType());
            if (m.Start != null || m.Update != null || m.FixedUpdate != null) s_PendingStart.Add(c); else c.m_Started = true;
            if (m.Update != null) s_Updaters.Add(c);
            if (m.OnGUI != null && c is MonoBehaviour) s_Gui.Add(c);
            if (m.FixedUpdate != null) s_Fixed.Add(c);
            if (c is Camera) s_Cameras.Add(c);
        }

        // Rendering draws nothing; each enabled camera's GameObject gets OnPostRender on its enabled MonoBehaviours.
        static void Render()
        {
            // Only OnPostRender is sent; Unity also sends OnPreCull, OnPreRender and
            // OnRenderObject around each camera's render, and this stub never calls them.
            foreach (var cam in s_Cameras.ToArray())
                if (!cam.m_Destroyed && cam.IsEnabled && cam.m_GameObject.activeInHierarchy)
                    foreach (var c in cam.m_GameObject.m_Components.ToArray())
                        if (c is MonoBehaviour && c.m_Msgs?.OnPostRender != null && !c.m_Destroyed && c.IsEnabled) Send(c.m_Msgs.OnPostRender, c);
        }

        // ---- messages ----
        internal static void Send(Action<object> m, object target)
        {
            if (m == null) return;
            try { m(target); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void RaiseLog(LogType type, string text)
        {
            var h = LogMessage;
            if (h == null) return;
            foreach (Action<LogType, string> d in h.GetInvocationList())
                try { d(type, text); } catch (Exception e) { Console.Error.WriteLine("LogMessage handler failed: " + e); }
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList()) try { h(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Wake(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken) { c.m_Awoken = true; Send(c.m_Msgs?.Awake, c); }
            if (!c.m_Destroyed && !c.m_OnEnabled && c.IsEnabled && c.m_GameObject.activeInHierarchy) { c.m_OnEnabled = true; Send(c.m_Msgs?.OnEnable, c); }
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (!was && now) Activate(g);
            else if (was && !now) Deactivate(g);
        }

        static void Activate(GameObject g)
        {
            foreach (var c in g.m_Components.ToArray()) { if (!g.activeInHierarchy) return; Wake(c); }
            foreach (var ch in g.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf && g.activeInHierarchy) Activate(ch.m_GameObject);
        }

        static void Deactivate(GameObject g)
        {
            foreach (var c in g.m_Components.ToArray())
            {
                if (c.m_OnEnabled) { c.m_OnEnabled = false; Send(c.m_Msgs?.OnDisable, c); }
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            foreach (var ch in g.m_Transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) Deactivate(ch.m_GameObject);
        }

        static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                for (int i = 0; i < s_PendingStart.Count; i++)
                {
                    var c = s_PendingStart[i];
                    if (c.m_Destroyed || c.m_Started) { s_PendingStart.RemoveAt(i--); continue; }
                    if (!c.m_Awoken || !c.IsEnabled || !c.m_GameObject.activeInHierarchy) continue;
                    c.m_Started = true; s_PendingStart.RemoveAt(i--); again = true;
                    Send(c.m_Msgs.Start, c);
                }
            }
        }

        static void Run(List<Component> list, Func<Messages, Action<object>> pick)
        {
            for (int i = 0, n = list.Count; i < n && i < list.Count; i++)
            {
                var c = list[i];
                if (c.m_Destroyed || !c.m_Started || !c.IsEnabled || !c.m_GameObject.activeInHierarchy) continue;
                Send(pick(c.m_Msgs), c);
            }
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object o)
        {
            // Destroying a Transform is ignored silently here, whereas Unity logs an error that
            // the Transform cannot be destroyed and that the GameObject should be destroyed
            // instead.
            if ((object)o == null || o.m_Destroyed || o is Transform) return;
            if (s_Queued.Add(o)) s_PendingDestroy.Add(o);
        }

        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 8 && s_PendingDestroy.Count > 0; pass++)
            {
                var batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear(); s_Queued.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if ((object)o == null || o.m_Destroyed || o.m_Destroying || o is Transform) return;
            o.m_Destroying = true;
            s_Dirty = true;
            try
            {
                switch (o)
                {
                    case GameObject g:
                        if (g.activeInHierarchy) Deactivate(g);
                        var tree = g.Descend(true);
                        foreach (var x in tree) x.m_Destroying = true;
                        foreach (var x in tree)
                            foreach (var c in x.m_Components.ToArray()) KillComponent(c, false);
                        g.m_Transform.m_Parent?.m_Children.Remove(g.m_Transform);
                        foreach (var x in tree) { x.m_Destroyed = true; x.m_Transform.m_Destroyed = true; x.m_Components.RemoveAll(c => !(c is Transform)); }
                        HierarchyVersion++;
                        break;
                    case Component c:
                        KillComponent(c, true);
                        c.m_GameObject?.m_Components.Remove(c);
                        break;
                    case ScriptableObject so:
                        var m = Messages.For(so.GetType());
                        if (so.m_OnEnabled) { so.m_OnEnabled = false; Send(m.OnDisable, so); }
                        if (so.m_Awoken) Send(m.OnDestroy, so);
                        break;
                }
            }
            finally { o.m_Destroyed = true; o.m_Destroying = false; }
        }

        static void KillComponent(Component c, bool disable)
        {
            if (c is Transform || c.m_Destroyed) return;
            c.m_Destroying = true;
            if (disable && c.m_OnEnabled) { c.m_OnEnabled = false; Send(c.m_Msgs?.OnDisable, c); }
            (c as MonoBehaviour)?.StopAllCoroutines();
            if (c.m_Awoken) Send(c.m_Msgs?.OnDestroy, c);
            c.m_Destroyed = true; c.m_Destroying = false;
        }

        static void Compact()
        {
            if (!s_Dirty) return;
            s_Dirty = false;
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Updaters.RemoveAll(c => c.m_Destroyed);
            s_Gui.RemoveAll(c => c.m_Destroyed);
            s_Fixed.RemoveAll(c => c.m_Destroyed);
            s_Cameras.RemoveAll(c => c.m_Destroyed);
            s_PendingStart.RemoveAll(c => c.m_Destroyed);
        }
    }

    // Message methods found by name on the type chain (private too, most-derived first), cached per type as delegates.
    internal sealed class Messages
    {
        /// <summary>
        /// The message set stops at these nine: LateUpdate, OnApplicationQuit, OnValidate, the
        /// collision and trigger messages and others that Unity sends are never looked up here.
        /// </summary>
        public Action<object> Awake, OnEnable, Start, Update, FixedUpdate, OnDisable, OnDestroy, OnPostRender, OnGUI;
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();
        static readonly HashSet<Type> s_Stop = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(object) };

        public static Messages For(Type t)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(t, out var m)) return m;
                m = new Messages
                {
                    Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
                    FixedUpdate = Find(t, "FixedUpdate"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"), OnPostRender = Find(t, "OnPostRender"), OnGUI = Find(t, "OnGUI")
                };
                return s_Cache[t] = m;
            }
        }

        static Action<object> Find(Type type, string name)
        {
            for (var t = type; t != null && !s_Stop.Contains(t); t = t.BaseType)
            {
                var mi = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (mi == null || mi.ContainsGenericParameters) continue;
                if (mi.ReturnType == typeof(void))
                    return (Action<object>)typeof(Messages).GetMethod(nameof(Open), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(t).Invoke(null, new object[] { mi });
                // A message that does not return void is invoked, and if it gives an IEnumerator
                // on a MonoBehaviour it is started as a coroutine. An Update written this way
                // therefore starts a new coroutine every frame, whereas Unity accepts coroutines
                // only for messages such as Start and rejects a coroutine Update with an error.
                return o => { if (mi.Invoke(o, null) is IEnumerator e && o is MonoBehaviour mb) mb.StartCoroutine(e); };
            }
            return null;
        }

        static Action<object> Open<T>(MethodInfo mi) where T : class
        {
            var d = (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), mi);
            return o => d((T)o);
        }
    }
}
