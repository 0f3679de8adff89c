// Stand-in for the Unity engine (UnityEngine.AnimationCurve, Keyframe, WrapMode, Gradient, GradientColorKey, GradientAlphaKey): Hermite curves, linear gradients.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public int tangentMode; // 0: tangents as given; 1: smooth, recomputed from the neighbours (AddKey(time, value))

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; tangentMode = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; tangentMode = 0;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Curve = new Keyframe[0];
        [SerializeField] WrapMode m_PreInfinity = WrapMode.ClampForever;
        [SerializeField] WrapMode m_PostInfinity = WrapMode.ClampForever;

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Curve.Clone();
            set { var k = (Keyframe[])(value ?? new Keyframe[0]).Clone(); Array.Sort(k, (p, q) => p.time.CompareTo(q.time)); m_Curve = k; }
        }
        public int length => m_Curve.Length;
        public WrapMode preWrapMode { get => m_PreInfinity; set => m_PreInfinity = value; }
        public WrapMode postWrapMode { get => m_PostInfinity; set => m_PostInfinity = value; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float t = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
        }

        // Adds a key with smooth tangents; -1 (and no change) when a key already sits at that time.
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value) { tangentMode = 1 });
        public int AddKey(Keyframe key)
        {
            var list = new List<Keyframe>(m_Curve);
            int i = 0;
            while (i < list.Count && list[i].time < key.time) i++;
            if (i < list.Count && list[i].time == key.time) return -1;
            list.Insert(i, key);
            m_Curve = list.ToArray();
            Smooth();
            return i;
        }

        void Smooth()
        {
            var k = m_Curve;
            for (int i = 0; i < k.Length; i++)
            {
                if (k[i].tangentMode != 1) continue;
                float m = 0f;
                if (k.Length > 1)
                {
                    int a = Math.Max(i - 1, 0), b = Math.Min(i + 1, k.Length - 1);
                    m = (k[b].value - k[a].value) / (k[b].time - k[a].time);
                }
                k[i].inTangent = k[i].outTangent = m;
            }
        }

        public float Evaluate(float time)
        {
            var k = m_Curve;
            if (k.Length == 0) return 0f;
            if (k.Length == 1) return k[0].value;
            float t0 = k[0].time, t1 = k[k.Length - 1].time, span = t1 - t0;
            if (time < t0 || time > t1)
            {
                WrapMode mode = time < t0 ? m_PreInfinity : m_PostInfinity;
                if (mode == WrapMode.Loop && span > 0f) time = t0 + Mathf.Repeat(time - t0, span);
                else if (mode == WrapMode.PingPong && span > 0f)
                {
                    float r = Mathf.Repeat(time - t0, span * 2f);
                    time = t0 + (r > span ? span * 2f - r : r);
                }
                else return time < t0 ? k[0].value : k[k.Length - 1].value;
            }
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time) i++;
            Keyframe p = k[i], q = k[i + 1];
            float dt = q.time - p.time;
            if (dt <= 0f) return q.value;
            if (float.IsInfinity(p.outTangent) || float.IsInfinity(q.inTangent)) return time >= q.time ? q.value : p.value;
            double s = (time - p.time) / dt, s2 = s * s, s3 = s2 * s;
            return (float)((2 * s3 - 3 * s2 + 1) * p.value + (s3 - 2 * s2 + s) * dt * p.outTangent
                           + (-2 * s3 + 3 * s2) * q.value + (s3 - s2) * dt * q.inTangent);
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_ColorKeys.Clone(); set => SetKeys(value, m_AlphaKeys); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_AlphaKeys.Clone(); set => SetKeys(m_ColorKeys, value); }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = (GradientColorKey[])(colorKeys ?? new GradientColorKey[0]).Clone();
            m_AlphaKeys = (GradientAlphaKey[])(alphaKeys ?? new GradientAlphaKey[0]).Clone();
            Array.Sort(m_ColorKeys, (p, q) => p.time.CompareTo(q.time));
            Array.Sort(m_AlphaKeys, (p, q) => p.time.CompareTo(q.time));
        }

        /// <summary>
        /// Color and alpha are always blended linearly between neighbouring keys. Unity's Gradient
        /// also has a mode property, and in GradientMode.Fixed it steps from key to key; this stub
        /// has no such mode.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            var ck = m_ColorKeys;
            var ak = m_AlphaKeys;
            if (ck.Length > 0) { Seg(ck.Length, i => ck[i].time, time, out int a, out float f); c = Color.Lerp(ck[a].color, ck[Math.Min(a + 1, ck.Length - 1)].color, f); }
            if (ak.Length > 0) { Seg(ak.Length, i => ak[i].time, time, out int b, out float g); c.a = Mathf.Lerp(ak[b].alpha, ak[Math.Min(b + 1, ak.Length - 1)].alpha, g); }
            return c;
        }

        // Key index before the time and the fraction towards the next key (clamped at both ends).
        static void Seg(int n, Func<int, float> t, float time, out int i, out float f)
        {
            i = 0; f = 0f;
            if (time <= t(0)) return;
            for (; i < n - 1; i++)
                if (time <= t(i + 1)) { float d = t(i + 1) - t(i); f = d > 0f ? (time - t(i)) / d : 1f; return; }
        }
    }
}
