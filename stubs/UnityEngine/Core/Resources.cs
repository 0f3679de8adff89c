// Stand-in for the Unity engine (UnityEngine.Resources): prefabs and ScriptableObjects described in Assets/Resources/<path>.json,
// art (textures, clips, materials, ...) as blank placeholders of the asked type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class Resources
    {
        static readonly Dictionary<string, Object> s_Json = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase), s_Art = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, List<string>> s_Index;
        static string s_IndexRoot;
        static Dictionary<string, List<Type>> s_Types;
        static int s_TypesAsmCount;
        static readonly string[] s_Images = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".gif", ".exr", ".tif" }, s_Audio = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var type = systemTypeInstance ?? typeof(Object);
            var key = path.Replace('\\', '/').Trim('/');
            if (s_Json.TryGetValue(key, out var asset) && asset) return Pick(asset, type);
            var files = Files(key);
            var json = files.FirstOrDefault(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase));
            if (json != null) return Pick(LoadJson(json, key, type), type);
            // Prefabs, components and ScriptableObjects load only from .json descriptions here. A
            // .prefab or .asset file under Resources is never read, so without a .json next to it
            // such a load gives null, where Unity would load the asset.
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) || type.IsInterface) return null;
            if (s_Art.TryGetValue(key, out var art) && art && type.IsInstanceOfType(art)) return art;
            // With no file for the key, ext is null and the guess is Texture2D, or AudioClip under
            // audio/. So Load("missing") and Load<Texture2D>("missing") both return a fresh
            // placeholder where Unity returns null. Any other concrete requested type is built by
            // its constructor in the same way.
            var artType = ArtType(type, files, key);
            if (artType == null) return null;
            var obj = Placeholder(artType);
            if (obj != null) { obj.m_Name = key.Split('/').Last(); s_Art[key] = obj; }
            return obj;
        }

        internal static void Reset() { s_Json.Clear(); s_Art.Clear(); s_Index = null; }

        static Object Pick(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            return asset is GameObject g && (type.IsInterface || typeof(Component).IsAssignableFrom(type)) ? g.GetComponent(type) : null;
        }

        static List<string> Files(string key)
        {
            var root = Path.Combine(Application.dataPath, "Resources");
            if (s_Index == null || s_IndexRoot != root)
            {
                s_IndexRoot = root;
                s_Index = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                if (Directory.Exists(root))
                    foreach (var f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")))
                    {
                        var rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                        var k = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                        if (!s_Index.TryGetValue(k, out var l)) s_Index[k] = l = new List<string>();
                        l.Add(f);
                    }
            }
            return s_Index.TryGetValue(key, out var list) ? list : new List<string>();
        }

        // The art type: the asked one if it can be made, else guessed from a file's extension or the folder (audio/... is a clip).
        static Type ArtType(Type asked, List<string> files, string key)
        {
            var ext = files.Select(Path.GetExtension).FirstOrDefault()?.ToLowerInvariant();
            Type guess = s_Audio.Contains(ext) ? typeof(AudioClip) : ext == ".mat" ? typeof(Material) : ext == ".shader" ? typeof(Shader)
                : ext == null && key.StartsWith("audio/", StringComparison.OrdinalIgnoreCase) ? typeof(AudioClip) : typeof(Texture2D);
            if (asked.IsAssignableFrom(guess)) return guess;
            return asked.IsAbstract || asked == typeof(Object) ? null : asked;
        }

        static Object Placeholder(Type t)
        {
            if (t == typeof(Texture2D))
            {
                // Every image loads as a 2x2 all-white texture, whereas Unity gives the file's own
                // pixels and size.
                var tex = new Texture2D(2, 2);
                for (int x = 0; x < 2; x++) for (int y = 0; y < 2; y++) tex.SetPixel(x, y, Color.white);
                tex.Apply();
                return tex;
            }
            return (Object)Construct(t);
        }

        static object Construct(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            var c = t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return c?.Invoke(c.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
        }

        static Object LoadJson(string file, string key, Type asked)
        {
            JObject j;
            try { j = JObject.Parse(File.ReadAllText(file)); }
            catch (Exception e) { Debug.LogError("Resources: cannot read " + file + ": " + e.Message); return null; }
            var name = key.Split('/').Last();
            var pending = new List<(object, JObject)>();
            Object asset;
            if (j["type"] == null && (j["components"] != null || j["children"] != null || !typeof(ScriptableObject).IsAssignableFrom(asked)))
                asset = BuildGameObject(j, null, pending, name, file);
            else
            {
                var type = j["type"] != null ? FindType((string)j["type"], typeof(Object)) : asked;
                if (type == null || type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) { Debug.LogError("Resources: unknown asset type '" + j["type"] + "' in " + file); return null; }
                asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateSilent(type) : (Object)Construct(type);
                asset.m_Name = name;
                ApplyFields(asset, j["fields"], file);
                if (j["refs"] is JObject r) pending.Add((asset, r));
            }
            s_Json[key] = asset;
            EngineHost.HierarchyVersion++;
            foreach (var (target, refs) in pending) ApplyRefs(target, refs, file);
            (asset as ScriptableObject)?.Wake();
            return asset;
        }

        static GameObject BuildGameObject(JObject j, Transform parent, List<(object, JObject)> pending, string name, string file)
        {
            var go = new GameObject((string)j["name"] ?? name, true);
            go.m_ActiveSelf = (bool?)j["active"] ?? true;
            if (parent != null) { go.m_Transform.m_Parent = parent; parent.m_Children.Add(go.m_Transform); }
            foreach (var c in j["components"]?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var type = FindType((string)c["type"], typeof(Component));
                if (type == null) { Debug.LogError("Resources: unknown component type '" + c["type"] + "' in " + file); continue; }
                var comp = go.AddComponent(type);
                if (comp == null) continue;
                ApplyFields(comp, c["fields"], file);
                if (c["refs"] is JObject r) pending.Add((comp, r));
            }
            foreach (var ch in j["children"]?.OfType<JObject>() ?? Enumerable.Empty<JObject>()) BuildGameObject(ch, go.m_Transform, pending, "GameObject", file);
            return go;
        }

        static void ApplyFields(object target, JToken fields, string file)
        {
            if (!(fields is JObject f) || !f.HasValues) return;
            if (target is MonoBehaviour || target is ScriptableObject) { JsonUtility.FromJsonOverwrite(f.ToString(Formatting.None), target); return; }
            foreach (var p in f.Properties())
            {
                var (mt, set) = Member(target.GetType(), p.Name);
                if (set == null) { Debug.LogWarning("Resources: " + target.GetType().Name + " has no member '" + p.Name + "' (" + file + ")"); continue; }
                try { set(target, p.Value.ToObject(mt)); }
                catch (Exception e) { Debug.LogWarning("Resources: cannot set " + p.Name + " in " + file + ": " + e.Message); }
            }
        }

        static void ApplyRefs(object target, JObject refs, string file)
        {
            foreach (var p in refs.Properties())
            {
                var (mt, set) = Member(target.GetType(), p.Name);
                if (set == null) { Debug.LogWarning("Resources: " + target.GetType().Name + " has no member '" + p.Name + "' (" + file + ")"); continue; }
                object value;
                if (p.Value is JArray arr)
                {
                    var elem = mt.IsArray ? mt.GetElementType() : mt.IsGenericType ? mt.GetGenericArguments()[0] : typeof(Object);
                    var items = arr.Select(x => (object)Load((string)x, elem)).ToList();
                    if (mt.IsArray) { var a = Array.CreateInstance(elem, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); value = a; }
                    else { var l = (IList)Activator.CreateInstance(mt); foreach (var x in items) l.Add(x); value = l; }
                }
                else
                {
                    value = Load((string)p.Value, mt);
                    if (value == null) Debug.LogWarning("Resources: ref '" + p.Value + "' for " + p.Name + " not found (" + file + ")");
                }
                set(target, value);
            }
        }

        static (Type, Action<object, object>) Member(Type type, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, all);
                if (f != null) return (f.FieldType, f.SetValue);
                var p = t.GetProperty(name, all);
                if (p != null && p.CanWrite) return (p.PropertyType, p.SetValue);
            }
            return (null, null);
        }

        // A type by full or short name over all loaded assemblies, preferring one assignable to the expected base.
        internal static Type FindType(string name, Type expected)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (s_Types == null || asms.Length != s_TypesAsmCount)
            {
                s_TypesAsmCount = asms.Length;
                s_Types = new Dictionary<string, List<Type>>();
                foreach (var a in asms)
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                    foreach (var t in ts)
                        foreach (var n in new[] { t.FullName, t.FullName?.Replace('+', '.'), t.Name }.Where(n => n != null).Distinct())
                        {
                            if (!s_Types.TryGetValue(n, out var l)) s_Types[n] = l = new List<Type>();
                            l.Add(t);
                        }
                }
            }
            return s_Types.TryGetValue(name, out var c)
                ? c.Where(expected.IsAssignableFrom).OrderBy(t => t.FullName == name || t.FullName?.Replace('+', '.') == name ? 0 : 1).FirstOrDefault()
                : null;
        }
    }
}
