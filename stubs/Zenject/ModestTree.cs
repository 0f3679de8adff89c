// Replacement for Zenject's ModestTree: Assert (a failing check throws ZenjectException) and the ModestTree.Util namespace.
using UnityEngine;
using Zenject;

namespace ModestTree
{
    public static class Assert
    {
        public static void That(bool condition)
        {
            if (!condition) throw new ZenjectException("Assert hit!");
        }

        public static void IsEqual(object left, object right)
        {
            if (!Equals(left, right)) throw new ZenjectException($"Assert hit! Expected '{Show(right)}' but got '{Show(left)}'");
        }

        public static void IsNotEqual(object left, object right)
        {
            if (Equals(left, right)) throw new ZenjectException($"Assert hit! Expected a value other than '{Show(right)}'");
        }

        /// <summary>Reference null check: a destroyed engine object is not null here.</summary>
        public static void IsNull(object value)
        {
            if (!ReferenceEquals(value, null)) throw new ZenjectException($"Assert hit! Expected null but got '{value}'");
        }

        public static void IsNotNull(object value)
        {
            if (ReferenceEquals(value, null)) throw new ZenjectException("Assert hit! Found null pointer when value was expected");
        }

        public static void IsNotNull(object value, string message)
        {
            if (ReferenceEquals(value, null)) throw new ZenjectException("Assert hit! Found null pointer when value was expected: " + message);
        }

        public static void IsApproximately(float left, float right, float epsilon = 0.00001f)
        {
            if (!(System.Math.Abs(left - right) < epsilon)) throw new ZenjectException($"Assert hit! Expected '{right}' but got '{left}' (epsilon {epsilon})");
        }

        /// <summary>Each component within epsilon.</summary>
        public static void IsApproximately(Vector3 left, Vector3 right, float epsilon = 0.00001f)
        {
            if (!(System.Math.Abs(left.x - right.x) < epsilon && System.Math.Abs(left.y - right.y) < epsilon && System.Math.Abs(left.z - right.z) < epsilon))
                throw new ZenjectException($"Assert hit! Expected '{right}' but got '{left}' (epsilon {epsilon})");
        }

        static string Show(object o) => o == null ? "null" : o.ToString();
    }
}

namespace ModestTree.Util
{
    internal static class UtilNamespace { }
}
