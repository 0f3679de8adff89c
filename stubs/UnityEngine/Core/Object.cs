// Stand-in for the Unity engine (UnityEngine.Object): instance identity, "destroyed equals null", Destroy, Instantiate, Find statics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_Id;
        internal bool m_Destroyed, m_Destroying;
        internal string m_Name = "";

        public Object() { m_Id = ++s_NextId; EngineHost.Register(this); }

        public string name
        {
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public int GetInstanceID() => m_Id;
        internal bool Alive => !m_Destroyed;
        static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other == null ? m_Destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => m_Id;
        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

        internal Object CloneRaw()
        {
            var o = (Object)MemberwiseClone();
            o.m_Id = ++s_NextId; o.m_Destroyed = o.m_Destroying = false;
            EngineHost.Register(o);
            return o;
        }

        public static void Destroy(Object obj) => EngineHost.QueueDestroy(obj);
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            // Unity warns and ignores a call on a GameObject that is not a root, or on a component
            // of one. This stub climbs to the root and moves that root's whole tree into the
            // persistent scene.
            go.SetSceneRecursive(SceneManagement.SceneManager.Persistent, true);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => Found(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => Found(type).ToArray();

        static IEnumerable<Object> Found(Type type)
        {
            foreach (var go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Instantiate: the (Object ...) forms and the generic (T ...) forms the code calls.
        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, default);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, default);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, false, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
    }
}
