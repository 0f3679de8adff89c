// Stand-in for the Unity engine (UnityEngine.Collider, BoxCollider, RaycastHit, Physics): ray casts against the world boxes of the enabled BoxColliders; no physics simulation.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
        public override Bounds bounds => BagsGeometry.WorldBox(transform, center, size);
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        // Every hit along the ray within maxDistance, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            Vector3 o = ray.origin, d = ray.direction;
            // Only BoxColliders are tested in this stub, unlike Unity, where RaycastAll hits every
            // collider type.
            foreach (var c in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!c.enabled) continue;
                var b = c.bounds;
                if (BagsGeometry.RayBox(o, d, b.min, b.max, out var dist) && dist <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = dist, point = o + d * dist });
            }
            // Hits are sorted nearest first here, unlike Unity, whose RaycastAll returns them in
            // no guaranteed order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }
}
