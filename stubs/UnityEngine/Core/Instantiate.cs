// Stand-in for the Unity engine's Object.Instantiate: clones a GameObject tree (fresh components, fields copied, in-tree references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<Type> s_Base = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform), typeof(RectTransform), typeof(object) };

        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            switch (original)
            {
                case GameObject g: return CloneTree(g, parent, worldStays, position, rotation, map);
                case Component c: CloneTree(c.m_GameObject, parent, worldStays, position, rotation, map); return (Object)map[c];
                case ScriptableObject so:
                    var copy = ScriptableObject.CreateSilent(so.GetType());
                    CopyFields(so, copy, map, false);
                    copy.m_Name = so.m_Name + "(Clone)";
                    copy.Wake();
                    return copy;
                default:
                    var o = original.CloneRaw();
                    o.m_Name = original.m_Name + "(Clone)";
                    return o;
            }
        }

        static GameObject CloneTree(GameObject src, Transform parent, bool worldStays, Vector3? position, Quaternion rotation, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            var root = Build(src, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map, false);
            root.m_Name = src.m_Name + "(Clone)";
            var t = root.m_Transform;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            root.SetSceneRecursive(parent != null ? parent.m_GameObject.m_Scene : SceneManagement.SceneManager.CreationScene, false);
            EngineHost.HierarchyVersion++;
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation; }
            else if (parent == null || worldStays) { t.position = src.m_Transform.position; t.rotation = src.m_Transform.rotation; }
            if (root.activeInHierarchy) EngineHost.ActiveChanged(root, false);
            return root;
        }

        static GameObject Build(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.m_Name, false) { isStatic = src.isStatic };
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            foreach (var c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                if (c is Transform st)
                {
                    if (st is RectTransform && !(dst.m_Transform is RectTransform)) dst.m_Transform.SwapToRect();
                    var dt = dst.m_Transform;
                    dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
                    if (st is RectTransform sr) ((RectTransform)dt).CopyLayout(sr);
                    map[st] = dt;
                    continue;
                }
                var n = Component.Create(c.GetType(), dst);
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                dst.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in src.m_Transform.m_Children)
            {
                if (ch.m_GameObject.m_Destroyed) continue;
                var cg = Build(ch.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return dst;
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !s_Base.Contains(t); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => !x.IsInitOnly && !typeof(Delegate).IsAssignableFrom(x.FieldType)));
                return s_Fields[type] = list.ToArray();
            }
        }

        // Copies every instance field below the engine base class (in nested [Serializable] objects, not [NonSerialized] ones).
        // Readonly and delegate fields keep the fresh object's values.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool nested)
        {
            // Unity copies only serialized fields, meaning public or [SerializeField] fields of
            // serializable types. This stub also copies private and [NonSerialized] fields
            // declared on the cloned component itself, so in the clone those fields hold the
            // source's values instead of the new object's initial ones.
            foreach (var f in Fields(src.GetType())) if (!nested || !f.IsNotSerialized) f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        // Engine objects are remapped into the clone; arrays and List<T> get new containers; [Serializable] project classes are copied deep.
        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v is ValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var r) ? r : o;
            // Each object already copied is taken from the map, so shared references and cycles
            // among plain [Serializable] objects survive the copy. Unity's serializer, without
            // [SerializeReference], turns each shared reference into its own separate copy.
            if (map.TryGetValue(v, out var done)) return done;
            var t = v.GetType();
            if (v is Array a && t.GetArrayRank() == 1)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(Copy(e, map));
                return nl;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && t.Namespace?.StartsWith("System") != true && t.Assembly != typeof(object).Assembly)
            {
                var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                CopyFields(v, n, map, true);
                return n;
            }
            // Other reference types, such as a Dictionary, come back as the same instance, so the
            // clone and its source share them. Unity instead leaves unserializable fields at the
            // new object's own value.
            return v;
        }
    }
}
