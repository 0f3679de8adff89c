// Stand-in for the Unity engine (UnityEngine.Quaternion): Unity's conventions (Euler applies Z, X, then Y; eulerAngles in [0, 360)).
// Computed in double, so quarter turns land exactly.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        const double Deg = Math.PI / 180.0;
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public Vector3 eulerAngles
        {
            get
            {
                Rows(this, out var r0, out var r1, out var r2);
                double ex, ey, ez, cp = Math.Sqrt(r1.x * r1.x + r1.y * r1.y);
                ex = Math.Atan2(-r1.z, cp);
                if (cp > 1e-6) { ey = Math.Atan2(r0.z, r2.z); ez = Math.Atan2(r1.x, r1.y); }
                else { ey = Math.Atan2(-r2.x, r0.x); ez = 0; }
                return new Vector3(Wrap(ex / Deg), Wrap(ey / Deg), Wrap(ez / Deg));
            }
            set { this = Euler(value); }
        }

        public Quaternion normalized
        {
            get
            {
                double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
                return n < 1e-15 ? identity : new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
            }
        }

        static float Wrap(double d)
        {
            float f = (float)d;
            if (f < 0f) f += 360f;
            if (f >= 360f) f -= 360f;
            return f == 0f ? 0f : f;
        }

        // Sine and cosine of an angle in degrees, exact for multiples of 90.
        static void SinCos(double deg, out double s, out double c)
        {
            double r = deg % 360.0;
            if (r < 0) r += 360.0;
            if (r == 0) { s = 0; c = 1; }
            else if (r == 90) { s = 1; c = 0; }
            else if (r == 180) { s = 0; c = -1; }
            else if (r == 270) { s = -1; c = 0; }
            else if (r == 45 || r == 135 || r == 225 || r == 315)
            {
                double h = Math.Sqrt(0.5);
                s = r < 180 ? h : -h;
                c = r < 90 || r > 270 ? h : -h;
            }
            else { s = Math.Sin(r * Deg); c = Math.Cos(r * Deg); }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            SinCos(x * 0.5, out var sx, out var cx);
            SinCos(y * 0.5, out var sy, out var cy);
            SinCos(z * 0.5, out var sz, out var cz);
            // q = qy * qx * qz
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double ax = axis.x, ay = axis.y, az = axis.z, n = Math.Sqrt(ax * ax + ay * ay + az * az);
            if (n < 1e-15) return identity;
            SinCos(angle * 0.5, out var s, out var c);
            s /= n;
            return new Quaternion((float)(ax * s), (float)(ay * s), (float)(az * s), (float)c);
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var f = new D3(forward.x, forward.y, forward.z);
            // A zero forward vector silently gives identity here; Unity also returns identity, but
            // it logs that the look rotation viewing vector is zero.
            if (f.Len < 1e-12) return identity;
            f = f.Unit;
            var r = D3.Cross(new D3(upwards.x, upwards.y, upwards.z), f);
            if (r.Len < 1e-9) r = D3.Cross(Math.Abs(f.y) < 0.9 ? new D3(0, 1, 0) : new D3(0, 0, 1), f);
            r = r.Unit;
            var u = D3.Cross(f, r);
            return FromMatrix(r.x, u.x, f.x, r.y, u.y, f.y, r.z, u.z, f.z);
        }

        static Quaternion FromMatrix(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
        {
            double tr = m00 + m11 + m22, qx, qy, qz, qw;
            if (tr > 0) { double s = Math.Sqrt(tr + 1.0) * 2; qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s; }
            else if (m00 > m11 && m00 > m22) { double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2; qw = (m21 - m12) / s; qx = 0.25 * s; qy = (m01 + m10) / s; qz = (m02 + m20) / s; }
            else if (m11 > m22) { double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2; qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = 0.25 * s; qz = (m12 + m21) / s; }
            else { double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2; qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = 0.25 * s; }
            return new Quaternion((float)qx, (float)qy, (float)qz, (float)qw);
        }

        // Rows of the rotation matrix of q / |q| (homogeneous form, so quarter turns give exact 0 and 1).
        internal static void Rows(Quaternion q, out D3 r0, out D3 r1, out D3 r2)
        {
            double x = q.x, y = q.y, z = q.z, w = q.w, n = x * x + y * y + z * z + w * w;
            if (n < 1e-30) { r0 = new D3(1, 0, 0); r1 = new D3(0, 1, 0); r2 = new D3(0, 0, 1); return; }
            r0 = new D3((w * w + x * x - y * y - z * z) / n, 2 * (x * y - w * z) / n, 2 * (x * z + w * y) / n);
            r1 = new D3(2 * (x * y + w * z) / n, (w * w - x * x + y * y - z * z) / n, 2 * (y * z - w * x) / n);
            r2 = new D3(2 * (x * z - w * y) / n, 2 * (y * z + w * x) / n, (w * w - x * x - y * y + z * z) / n);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        public static float Angle(Quaternion a, Quaternion b)
        {
            // Both quaternions are normalized before the dot product, so non-unit inputs still
            // give the true angle. Unity's Angle uses the raw dot product clamped to 1, so its
            // result changes with the inputs' lengths.
            double d = Math.Min(Math.Abs((double)Dot(a.normalized, b.normalized)), 1.0);
            return d > 1.0 - 1e-7 ? 0f : (float)(Math.Acos(d) * 2.0 / Deg);
        }
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            double s = Dot(a, b) < 0f ? -1 : 1, u = 1 - t;
            return new Quaternion((float)(a.x * u + b.x * s * t), (float)(a.y * u + b.y * s * t), (float)(a.z * u + b.z * s * t), (float)(a.w * u + b.w * s * t)).normalized;
        }
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = a.normalized; b = b.normalized;
            double d = Dot(a, b), sg = 1;
            if (d < 0) { d = -d; sg = -1; }
            if (d > 0.9995) return LerpUnclamped(a, b, t);
            double th = Math.Acos(Math.Min(d, 1.0)), st = Math.Sin(th), wa = Math.Sin((1 - t) * th) / st, wb = Math.Sin(t * th) / st * sg;
            return new Quaternion((float)(a.x * wa + b.x * wb), (float)(a.y * wa + b.y * wb), (float)(a.z * wa + b.z * wb), (float)(a.w * wa + b.w * wb)).normalized;
        }
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            return angle == 0f ? to : SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        /// <summary>
        /// Rows divides by the squared norm, so a non-unit q rotates v by q / |q| without scaling
        /// it. Unity's operator applies its formula to q as given, assuming unit length, so there a
        /// non-unit q also stretches v.
        /// </summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Rows(q, out var r0, out var r1, out var r2);
            return new Vector3((float)r0.Dot(v), (float)r1.Dot(v), (float)r2.Dot(v));
        }
        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public bool Equals(Quaternion o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
        public override bool Equals(object o) => o is Quaternion q && Equals(q);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        public override string ToString()
        {
            var c = CultureInfo.InvariantCulture;
            return "(" + x.ToString("F1", c) + ", " + y.ToString("F1", c) + ", " + z.ToString("F1", c) + ", " + w.ToString("F1", c) + ")";
        }

        internal readonly struct D3
        {
            public readonly double x, y, z;
            public D3(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
            public double Len => Math.Sqrt(x * x + y * y + z * z);
            public D3 Unit { get { double l = Len; return new D3(x / l, y / l, z / l); } }
            public double Dot(Vector3 v) => x * v.x + y * v.y + z * v.z;
            public static D3 Cross(D3 a, D3 b) => new D3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
    }
}
