// Stand-in for the Unity engine (UnityEngine.Mathf): float math helpers; Round/RoundToInt round half to even, Lerp clamps.
using System;

namespace UnityEngine
{
    public struct Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Log(float f) => (float)Math.Log(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Max(params float[] values)
        {
            if (values.Length == 0) return 0f;
            float m = values[0];
            for (int i = 1; i < values.Length; i++) if (values[i] > m) m = values[i];
            return m;
        }
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);

        // Deterministic 2D gradient noise (Perlin style), smooth, in [0, 1].
        static readonly byte[] perm = MakePerm();
        static byte[] MakePerm()
        {
            var p = new byte[512];
            for (int i = 0; i < 256; i++) p[i] = (byte)i;
            uint s = 0x9E3779B9;
            for (int i = 255; i > 0; i--)
            {
                s = s * 1664525 + 1013904223;
                int j = (int)((s >> 8) % (uint)(i + 1));
                (p[i], p[j]) = (p[j], p[i]);
            }
            for (int i = 0; i < 256; i++) p[i + 256] = p[i];
            return p;
        }
        static double Grad(int h, double x, double y)
        {
            switch (h & 7)
            {
                case 0: return x + y; case 1: return -x + y; case 2: return x - y; case 3: return -x - y;
                case 4: return x; case 5: return -x; case 6: return y; default: return -y;
            }
        }
        /// <summary>
        /// The permutation table is this stub's own seeded shuffle, so a given (x, y) need not give
        /// Unity's value. At integer coordinates dx and dy are 0, every Grad term is 0, and the
        /// result is exactly 0.5. The final Clamp01 keeps results within [0, 1], whereas Unity
        /// documents that its noise may fall slightly below 0 or above 1.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            double fx = Math.Floor((double)x), fy = Math.Floor((double)y), dx = x - fx, dy = y - fy;
            int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
            double u = dx * dx * dx * (dx * (dx * 6 - 15) + 10), v = dy * dy * dy * (dy * (dy * 6 - 15) + 10);
            int a = perm[xi] + yi, b = perm[xi + 1] + yi;
            double n0 = Grad(perm[a], dx, dy) + u * (Grad(perm[b], dx - 1, dy) - Grad(perm[a], dx, dy));
            double n1 = Grad(perm[a + 1], dx, dy - 1) + u * (Grad(perm[b + 1], dx - 1, dy - 1) - Grad(perm[a + 1], dx, dy - 1));
            double n = n0 + v * (n1 - n0);
            return Clamp01((float)(0.5 + n * 0.5));
        }
    }
}
