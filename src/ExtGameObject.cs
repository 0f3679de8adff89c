/*
 * Extension methods on GameObject, MonoBehaviour, Component and sequences. They cover reservation
 * lookups forwarded to ReservedResources, squared-distance measures and range filters, component
 * and rendering helpers, and metadata lookups through MetaRepository. Distances are compared
 * squared throughout, so callers square any threshold, as InRange does. The metadata helpers build
 * on each other: Meta on a MonoBehaviour defers to the GameObject overload, and GetObjectType,
 * IsItem, CanBeMined and AccessMineableContent all read from its result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq.Expressions;
using UniRx;
using UniRx.Triggers;
using Zenject;
using Signal;

public static class ExtGameObject
	{
		//reserve
	[MethodImpl(MethodImplOptions.AggressiveInlining)] 
		public static bool Available<T>(this T a)
	{
		return ReservedResources.Available(a);
	}

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static object ReservedBy<T>(this T a)
    {
        return ReservedResources.ReservedBy(a);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<T> AvailableElements<T>(this IEnumerable<T> s)
    {
        // Filters lazily: Available runs per element only when the result is enumerated, so
        // reservations made before enumeration are taken into account.
        return s.Where(Available);
    }

   
    /// <summary>
    /// Every Dist2 overload returns squared Euclidean distance and skips the square root, so
    /// compare its result against a squared threshold.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Dist2(this GameObject a, Vector2 v)
    {
        // Maps the 2D point onto the XZ plane at height 0, so the object's own y still counts: at
        // position (3,2,4) with v = (0,0) the result is 9+4+16 = 29.
        return (a.transform.position - new Vector3(v.x,0,v.y) ).sqrMagnitude;
    }


    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Dist2(this MonoBehaviour a, MonoBehaviour b)
    {
        return a.gameObject.Dist2(b.gameObject);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Dist2(this GameObject a, GameObject b)
    {
        return ((a.transform.position - b.transform.position).sqrMagnitude);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Dist2<T>(this GameObject a, T b) where T : Component
    {
        var c = (a.transform.position - b.transform.position);
        return (c.sqrMagnitude);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Dist2(this MonoBehaviour a, float x, float y)
    {
        // As with the Vector2 overload, (x, y) are read as world x and z at height 0.
        return ((a.gameObject.transform.position - new Vector3(x,0,y)).sqrMagnitude);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Dist2(this GameObject a, Vector3 p)
    {
        return ((a.transform.position - p).sqrMagnitude);
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Dist2(this MonoBehaviour a, Vector3 p)
    {
        return ((a.gameObject.transform.position - p).sqrMagnitude);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool In(this GameObject gameobject, Rect rect)
    {
        // Unlike Dist2 with a Vector2, height is dropped here: only the XZ projection of the
        // position is tested against the rect.
        return rect.Contains(ExtGeometry.XZ(gameobject.transform.position));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Reserve(this GameObject[] gos, object owner)
    {
        ReservedResources._Add(owner, (object)gos);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Reserve(this object owner, params object[] gos) {
        ReservedResources._Add(owner, gos);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Free(this object owner, params object[] gos) {
        ReservedResources._Free(owner, gos);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void SetParent(this GameObject a, GameObject b, bool positionStays = true)
    {
        if (a != null && b != null && a.transform != null)
        {
            a.transform.SetParent(b.transform, positionStays);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ClearChildren(this GameObject go)
    {
        // Destroy is deferred to the end of the frame, so iterating the transform while destroying
        // stays stable, and the children still exist until the frame ends.
        foreach (Transform child in go.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    public static void MakeTransparent(this GameObject go, float alpha = 0.6f)
    {
        // Reading renderer.material gives each renderer its own material instance, so other
        // objects that shared the material keep their look.
        foreach (var renderer in go.GetComponentsInChildren<MeshRenderer>())
        {
            renderer.material.SetInt("_Mode", 3);
            renderer.material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            renderer.material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            renderer.material.SetInt("_ZWrite", 0);
            renderer.material.DisableKeyword("_ALPHATEST_ON");
            renderer.material.EnableKeyword("_ALPHABLEND_ON");
            renderer.material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            // 3000 is Unity's transparent render queue, so these meshes draw after opaque
            // geometry.
            renderer.material.renderQueue = 3000;
            // The tint is replaced with white, so any previous material colour is lost and only
            // the alpha comes from the argument.
            renderer.material.color = new Color(1, 1, 1, alpha);
        }
    }

    public static MetaInfo Meta(this UnityEngine.MonoBehaviour go)
    {
        // Unity's == overload also treats destroyed objects as null, so a destroyed component
        // yields null without a lookup.
        if(go!=null && go.gameObject!=null) return Meta(go.gameObject);
        return null;
    }
    public static MetaInfo Meta(this UnityEngine.GameObject go)
    {
        return MetaRepository.Dict.SafeGetByKey(go);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsItem(this GameObject gameobject)
    {
        // There is no null check here, unlike GetObjectType: an object without metadata throws
        // when type is read.
        return gameobject.Meta().type.IsItem;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ObjectType GetObjectType(this GameObject gameobject)
    {
        // Logs and returns null when no metadata is found, so callers must handle a null type.
        var m = gameobject.Meta();
        if (m == null) {
            Debug.LogError($"Meta not found for ${gameobject}");
            return null;
        }

        return m.type;
    }


    public static ObjectType GetObjectType(this MonoBehaviour mb)
    {
        var m = mb.gameObject.Meta();
        if (m == null)
        {
            Debug.LogError($"Meta not found for ${mb.gameObject}");
            return null;
        }

        return m.type;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void SetEnabled(this Behaviour b, bool enabled)
    {
        b.enabled = enabled;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool HasComponent<U>(this GameObject go) where U : Component
    {
        // Null-safe for go; Unity's == also treats a destroyed component as absent.
        return go != null && go.GetComponent<U>() != null;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static U AddSingleComponent<U>(this GameObject go) where U : Component
    {
        // Reuses an existing component when present, so repeated calls never stack duplicates.
        var t = go.GetComponent<U>();
        if (t == null)
        {
            t = go.AddComponentInject<U>();
        }

        return t;
    }


    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static U ToggleComponent<U>(this GameObject go) where U : Component
    {
        // Returns null (default) when it removes; because Destroy is deferred, HasComponent still
        // reports true until the frame ends.
        if (go.HasComponent<U>()) { GameObject.Destroy(go.GetComponent<U>()); return default(U); }
        else return go.AddComponentInject<U>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void SafeRemoveComponent<U>(this GameObject go) where U : Component
    {
        var t = go.GetComponent<U>();
        // The implicit bool on Unity objects is false for both missing and destroyed components.
        if(t) GameObject.Destroy(t);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Func<GameObject,bool> InRange(this GameObject a, int range)
    {
        return (GameObject b) =>
        {
            // Inclusive at the boundary; the square is taken in int arithmetic, e.g. range 15
            // compares against 225.
            return a.Dist2(b) <= (range * range);
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsVisible(this Transform transform)
    {
        // 400 is 20 squared: true when the transform lies within 20 units of
        // MouseController.screencenterposition, measured on all three axes.
        return (MouseController.screencenterposition - transform.position).sqrMagnitude < 400;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<GameObject> InRangeOf(this IEnumerable<GameObject> list, MonoBehaviour mb, int range = 15)
    {
        // The predicate captures mb.gameObject once; positions are read only when the result is
        // enumerated.
        return list.Where(mb.gameObject.InRange(range));
    }

    /// <summary>
    /// Nearest first, by squared distance to mb.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<GameObject> OrderByDistanceTo(this IEnumerable<GameObject> list, MonoBehaviour mb)
    {
        // OrderBy is stable, so equal distances keep their input order; distances are computed at
        // enumeration time.
        return list.OrderBy(go => mb.gameObject.Dist2(go));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<T> OrderByDistanceTo<T>(this IEnumerable<T> list, MonoBehaviour mb) where T : Component
    {
        // Same ordering for components, measured from each component's transform.
        return list.OrderBy(c => mb.gameObject.Dist2(c));
    }

    /// <summary>
    /// Subscribes ignoring the pushed value; returns the subscription, so AddTo can follow.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IDisposable SubscribeVoid<T>(this IObservable<T> source, Action action)
    {
        return source.Subscribe(_ => action());
    }


    public static bool CanBeMined(this GameObject go)
    {
        // Needs metadata, a remaining-content list and mining info on the type; an empty but
        // non-null list still counts as mineable.
        return go.Meta() != null && go.Meta().mineableContentLeft != null && go.GetObjectType().mineableInfo != null;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static List<string> AccessMineableContent(this GameObject go)
    {
        // Creates the list lazily on first access, after which CanBeMined's list condition holds;
        // the object must already have metadata.
        if (go.Meta().mineableContentLeft == null)
        {
            go.Meta().mineableContentLeft = new List<string>();
        }

        return go.Meta().mineableContentLeft;
    }

}
