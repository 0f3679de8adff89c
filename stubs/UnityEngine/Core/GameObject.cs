// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation (Awake/OnEnable/OnDisable), hierarchy queries, scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true, m_IsAsset;
        internal SceneData m_Scene;
        int m_CacheVersion = -1; bool m_CacheActive;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            m_Name = name; m_IsAsset = asset;
            m_Transform = new Transform();
            Attach(m_Transform);
            if (!asset) { m_Scene = SceneManager.CreationScene; EngineHost.AddGameObject(this); }
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool isStatic { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_IsAsset && !m_Destroyed && ActiveChain;
        public Scene scene => new Scene(m_Scene);

        // Active along the parent chain, ignoring "is an asset" (so prefab templates answer queries like scene objects).
        internal bool ActiveChain
        {
            get
            {
                if (m_CacheVersion == EngineHost.HierarchyVersion) return m_CacheActive;
                var p = m_Transform.m_Parent;
                m_CacheActive = m_ActiveSelf && (p == null || p.m_GameObject.ActiveChain);
                m_CacheVersion = EngineHost.HierarchyVersion;
                return m_CacheActive;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores SetActive here. Unity throws
            // MissingReferenceException for this call.
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            EngineHost.HierarchyVersion++;
            EngineHost.ActiveChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset) EngineHost.Track(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) m_Transform.SwapToRect();
                return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            foreach (var req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var f in req.GetType().GetFields().Where(f => f.FieldType == typeof(Type)).Select(f => (Type)f.GetValue(req))
                         .Concat(req.GetType().GetProperties().Where(p => p.PropertyType == typeof(Type)).Select(p => (Type)p.GetValue(req))))
                    if (f != null && typeof(Component).IsAssignableFrom(f) && !f.IsAbstract && GetComponent(f) == null) AddComponent(f);
            var c = Component.Create(componentType, this);
            Attach(c);
            if (activeInHierarchy) EngineHost.Wake(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => m_Components.Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => Descend(includeInactive).SelectMany(g => g.m_Components).OfType<T>().FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Descend(includeInactive).SelectMany(g => g.m_Components).OfType<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Descend(includeInactive).SelectMany(g => g.m_Components).Where(type.IsInstanceOfType).ToArray();
        public T GetComponentInParent<T>(bool includeInactive = false) => Ascend(includeInactive).SelectMany(g => g.m_Components).OfType<T>().FirstOrDefault();
        public Component GetComponentInParent(Type type, bool includeInactive = false) => Ascend(includeInactive).SelectMany(g => g.m_Components).FirstOrDefault(type.IsInstanceOfType);

        // Depth-first, self first; without includeInactive, inactive objects and their subtrees are skipped.
        internal List<GameObject> Descend(bool includeInactive)
        {
            var list = new List<GameObject>();
            if (includeInactive || ActiveChain) Collect(list, includeInactive);
            return list;
        }
        void Collect(List<GameObject> list, bool includeInactive)
        {
            list.Add(this);
            foreach (var ch in m_Transform.m_Children.ToArray())
                if (includeInactive || ch.m_GameObject.m_ActiveSelf) ch.m_GameObject.Collect(list, includeInactive);
        }
        IEnumerable<GameObject> Ascend(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.ActiveChain) yield return t.m_GameObject;
        }

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                var parts = name.Split(new[] { '/' }, 2, StringSplitOptions.RemoveEmptyEntries);
                foreach (var r in EngineHost.SceneObjects().Where(g => g.m_Transform.m_Parent == null && g.m_Name == parts[0] && g.activeInHierarchy))
                {
                    var t = parts.Length > 1 ? r.m_Transform.Find(parts[1]) : r.m_Transform;
                    if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                }
                return null;
            }
            return EngineHost.SceneObjects().FirstOrDefault(g => g.m_Name == name && g.activeInHierarchy);
        }

        internal void SetSceneRecursive(SceneData s, bool moveRoot)
        {
            var g = this;
            if (moveRoot) while (g.m_Transform.m_Parent != null) g = g.m_Transform.m_Parent.m_GameObject;
            foreach (var x in g.Descend(true)) x.m_Scene = s;
        }
    }
}
