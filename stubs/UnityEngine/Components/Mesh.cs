// Stand-in for the Unity engine (UnityEngine.Mesh, MeshFilter, CombineInstance): meshes keep their arrays; no GPU upload.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector2[] u = new Vector2[0];
        int[] t = new int[0];

        public Mesh() { }
        // The arrays are returned as stored (Unity returns copies; callers here only read them or assign new ones).
        public Vector3[] vertices { get => v; set => v = value ?? new Vector3[0]; }
        public Vector3[] normals { get => n; set => n = value ?? new Vector3[0]; }
        public Vector2[] uv { get => u; set => u = value ?? new Vector2[0]; }
        /// <summary>
        /// No index check is made here; Unity refuses triangle indices that point past the vertex
        /// array.
        /// </summary>
        public int[] triangles { get => t; set => t = value ?? new int[0]; }
        public Bounds bounds => BagsGeometry.Aabb(v);

        public void Clear() { v = new Vector3[0]; n = new Vector3[0]; u = new Vector2[0]; t = new int[0]; }

        public void RecalculateNormals()
        {
            var acc = new Vector3[v.Length];
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
                var c = new Vector3(e1.y * e2.z - e1.z * e2.y, e1.z * e2.x - e1.x * e2.z, e1.x * e2.y - e1.y * e2.x);
                for (int k = 0; k < 3; k++) acc[t[i + k]] += c;
            }
            for (int i = 0; i < acc.Length; i++) acc[i] = acc[i].sqrMagnitude > 0 ? acc[i].normalized : Vector3.zero;
            n = acc;
        }

        // Merges every instance into this mesh, with each instance's vertices moved by its matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var vs = new List<Vector3>(); var ns = new List<Vector3>(); var us = new List<Vector2>(); var ts = new List<int>();
            foreach (var ci in combine)
            {
                var m = ci.mesh;
                if (m == null) continue;
                int b = vs.Count;
                foreach (var p in m.v) vs.Add(ci.transform.MultiplyPoint3x4(p));
                for (int i = 0; i < m.v.Length; i++)
                {
                    ns.Add(i < m.n.Length ? (ci.transform.MultiplyPoint3x4(m.n[i]) - ci.transform.MultiplyPoint3x4(Vector3.zero)).normalized : Vector3.zero);
                    us.Add(i < m.u.Length ? m.u[i] : Vector2.zero);
                }
                foreach (var i in m.t) ts.Add(i + b);
            }
            v = vs.ToArray(); n = ns.ToArray(); u = us.ToArray(); t = ts.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m;
        // Like Unity, reading mesh on an empty filter creates and assigns a new mesh.
        public Mesh mesh { get => m == null ? (m = new Mesh()) : m; set => m = value; }
        public Mesh sharedMesh { get => m; set => m = value; }
    }

    internal static class BagsGeometry
    {
        public static Bounds Aabb(IEnumerable<Vector3> points)
        {
            bool any = false;
            Vector3 lo = Vector3.zero, hi = Vector3.zero;
            foreach (var p in points)
            {
                if (!any) { lo = hi = p; any = true; continue; }
                lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        // World AABB of a local box (centre, size) under a transform.
        public static Bounds WorldBox(Transform tr, Vector3 center, Vector3 size)
        {
            var c = new Vector3[8];
            for (int i = 0; i < 8; i++)
                c[i] = tr.TransformPoint(center + new Vector3(((i & 1) - 0.5f) * size.x, (((i >> 1) & 1) - 0.5f) * size.y, (((i >> 2) & 1) - 0.5f) * size.z));
            return Aabb(c);
        }

        // Slab test; distance along the normalised direction to the first hit, 0 when starting inside.
        public static bool RayBox(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float dist)
        {
            float tmin = 0, tmax = float.PositiveInfinity;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, l = { lo.x, lo.y, lo.z }, h = { hi.x, hi.y, hi.z };
            dist = 0;
            for (int a = 0; a < 3; a++)
            {
                if (Math.Abs(dd[a]) < 1e-12f) { if (oo[a] < l[a] || oo[a] > h[a]) return false; continue; }
                float t1 = (l[a] - oo[a]) / dd[a], t2 = (h[a] - oo[a]) / dd[a];
                tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    }
}
