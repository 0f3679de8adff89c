// Stand-in for the Unity engine (UnityEngine.AI: NavMesh, NavMeshAgent, NavMeshHit, NavMeshPath, NavMeshPathStatus): the walkable area is the boxes registered by LocalNavMeshBuilder; paths are straight lines on it.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] c = new Vector3[0];
        public Vector3[] corners => (Vector3[])c.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        const float OnMeshTolerance = 0.01f;
        static readonly Dictionary<Object, (Vector3 lo, Vector3 hi)> areas = new Dictionary<Object, (Vector3, Vector3)>();

        // Registers (or replaces) the walkable box of an owner, centred on center.
        internal static void SetArea(Object owner, Vector3 center, Vector3 size)
        {
            var half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
            areas[owner] = (center - half, center + half);
        }
        internal static void RemoveArea(Object owner) => areas.Remove(owner);

        // Nearest point of the live walkable boxes; false when there is none.
        static bool Nearest(Vector3 p, out Vector3 best, out float dist)
        {
            best = p; dist = float.PositiveInfinity;
            List<Object> dead = null;
            foreach (var o in areas.Keys) if (o == null) (dead ??= new List<Object>()).Add(o);
            if (dead != null) foreach (var o in dead) areas.Remove(o);
            foreach (var (lo, hi) in areas.Values)
            {
                var q = new Vector3(Math.Clamp(p.x, lo.x, hi.x), Math.Clamp(p.y, lo.y, hi.y), Math.Clamp(p.z, lo.z, hi.z));
                float d = (q - p).magnitude;
                if (d < dist) { dist = d; best = q; }
            }
            return dist < float.PositiveInfinity;
        }

        /// <summary>
        /// areaMask is ignored and every registered box counts, whereas in Unity the mask limits
        /// which navmesh areas may be sampled.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            if (!Nearest(sourcePosition, out var q, out var d) || d > maxDistance) { hit.position = sourcePosition; hit.distance = float.PositiveInfinity; return false; }
            hit.position = q; hit.distance = d; hit.hit = true;
            return true;
        }

        // A straight path when both ends lie on the walkable area, else PathInvalid.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            Nearest(sourcePosition, out var a, out var da);
            Nearest(targetPosition, out var b, out var db);
            bool ok = da <= OnMeshTolerance && db <= OnMeshTolerance;
            path.c = ok ? new[] { a, b } : new Vector3[0];
            path.status = ok ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return ok;
        }

        internal static Vector3 Snap(Vector3 p) => Nearest(p, out var q, out _) ? q : p;
    }

    // Moves its transform along its path at speed every frame (in its Update message), without overshooting.
    public sealed class NavMeshAgent : Behaviour
    {
        Vector3[] corners; // null: no path
        int next;
        NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        Vector3 dest;

        public float speed { get; set; } = 3.5f;
        /// <summary>
        /// acceleration is never read, so Update moves the agent at full speed from its first
        /// frame, whereas Unity's agent speeds up and slows down at this rate.
        /// </summary>
        public float acceleration { get; set; } = 8f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        /// <summary>
        /// autoRepath is never read here, whereas Unity uses it to ask for a new path when the
        /// current one becomes invalid.
        /// </summary>
        public bool autoRepath { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }
        public bool hasPath => corners != null;
        public NavMeshPathStatus pathStatus => status;

        public NavMeshPath path
        {
            get => new NavMeshPath { c = corners == null ? new Vector3[0] : (Vector3[])corners.Clone(), status = status };
            set
            {
                status = value.status;
                bool ok = value.status != NavMeshPathStatus.PathInvalid && value.c.Length >= 2;
                corners = ok ? (Vector3[])value.c.Clone() : null;
                next = 1;
                if (ok) dest = corners[corners.Length - 1];
            }
        }

        public Vector3 destination
        {
            get => dest;
            set
            {
                var p = new NavMeshPath();
                NavMesh.CalculatePath(NavMesh.Snap(transform.position - Vector3.up * baseOffset), NavMesh.Snap(value), -1, p);
                path = p;
                dest = value;
            }
        }

        // Along the path from the agent's position; infinity when there is no path.
        public float remainingDistance => corners == null ? float.PositiveInfinity : Remaining(transform.position - Vector3.up * baseOffset);

        float Remaining(Vector3 p)
        {
            if (next >= corners.Length) return 0f;
            float r = (corners[next] - p).magnitude;
            for (int i = next + 1; i < corners.Length; i++) r += (corners[i] - corners[i - 1]).magnitude;
            return r;
        }

        static readonly System.Collections.Generic.List<NavMeshAgent> active = new System.Collections.Generic.List<NavMeshAgent>();
        void OnEnable() => active.Add(this);
        void OnDisable() => active.Remove(this);

        // Agents don't walk through each other: a step that ends within both radii of another agent, and nearer to it than
        // before, is not taken.
        bool Blocked(Vector3 from, Vector3 to)
        {
            foreach (var a in active)
            {
                if (a == this) continue;
                Vector3 q = a.transform.position, dt = to - q, df = from - q;
                float r = radius + a.radius, d2 = dt.x * dt.x + dt.z * dt.z;
                if (d2 < r * r && d2 < df.x * df.x + df.z * df.z) return true;
            }
            return false;
        }

        void Update()
        {
            float dt = Time.deltaTime;
            if (corners == null || isStopped || dt <= 0f) { velocity = Vector3.zero; return; }
            var tr = transform;
            Vector3 start = tr.position, p = start - Vector3.up * baseOffset;
            float budget = Math.Min(speed * dt, Math.Max(0f, Remaining(p) - stoppingDistance));
            while (budget > 0f && next < corners.Length)
            {
                var d = corners[next] - p;
                float m = d.magnitude;
                if (m <= budget) { p = corners[next++]; budget -= m; }
                else { p += d * (budget / m); budget = 0f; }
            }
            if (!Blocked(start, p + Vector3.up * baseOffset)) tr.position = p + Vector3.up * baseOffset;
            velocity = (tr.position - start) / dt;
            var flat = new Vector3(velocity.x, 0f, velocity.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                tr.rotation = Quaternion.RotateTowards(tr.rotation, Quaternion.LookRotation(flat, Vector3.up), angularSpeed * dt);
        }
    }
}
