/*
 * Small vector and rect helpers for squared distances, rounding, projecting world positions onto
 * the XZ ground plane and mapping normalized points into a rect.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq.Expressions;
using UniRx;
using UniRx.Triggers;
using Zenject;
using Signal;

public static class ExtGeometry {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Dist2(this Vector3 a, Vector3 b) {
        return (a - b).sqrMagnitude;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector3 Round(this Vector3 v) {
        // Mathf.Round sends halves to the even integer, so (2.5, 3.5, 1.2) becomes (2, 4, 1).
        return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public  static Vector2 XZ(this Vector3 v) {
        return new Vector2(v.x, v.z);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Vector2 ApplyTransform(this Rect r, Vector2 v)
    {
        // Maps normalized coordinates into the rect: for x 10, y 20, width 100, height 50, v =
        // (0.5, 0.2) gives (60, 30); values outside 0..1 land outside the rect.
        return new Vector2(r.xMin + (r.width * v.x), r.yMin + (r.height * v.y));
    }

    }
