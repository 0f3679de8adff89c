// Stand-in for the Unity engine (UnityEngine.Renderer, MeshRenderer, Material, Shader, Light, Gizmos, RenderSettings, Rendering.BlendMode): property bags that draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material mat;
        Renderer owner; // the renderer that made mat its own copy (a clone made by Instantiate copies it and is not the owner)
        public bool enabled { get; set; } = true;
        // Reading material gives this renderer its own copy first (as Unity does), so shared materials stay untouched.
        public Material material
        {
            get { if (!ReferenceEquals(owner, this)) { mat = mat == null ? new Material((Shader)null) : new Material(mat); owner = this; } return mat; }
            set { mat = value; owner = null; }
        }
        public Bounds bounds
        {
            get
            {
                var m = GetComponent<MeshFilter>()?.sharedMesh;
                if (m == null || m.vertices.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var b = m.bounds;
                return BagsGeometry.WorldBox(transform, b.center, b.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// A new shader is returned for any name, even one that matches no shader, whereas Unity
        /// returns null when it finds no shader with that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name; renderQueue = source.renderQueue; enableInstancing = source.enableInstancing;
            foreach (var kv in source.props) props[kv.Key] = kv.Value;
            keywords.UnionWith(source.keywords);
        }
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public bool enableInstancing { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out var v) && v is Color c ? c : Color.white;
        public void SetTexture(string name, Texture value) => props[name] = value;
        public Texture GetTexture(string name) => props.TryGetValue(name, out var v) ? v as Texture : null;
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInt(string name, int value) => props[name] = (float)value;
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTextureOffset(string name, Vector2 value) => props[name + "_ST"] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; }
        public float cookieSize { get; set; } = 10f;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawGUITexture(Rect screenRect, Texture texture) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
}
