/*
 * Extension helpers for sequences, lists and dictionaries, plus a few Unity GameObject and
 * Component lookups. Many helpers return default, null or nothing instead of throwing when the
 * input is empty, a key is missing or an index is out of range. The random helpers draw from
 * UnityEngine.Random's shared static state, so their results follow its seed. Cat does the joining
 * for Log, and NotNull does the filtering for SelectComponents and FirstNotNullOrDefault.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;
using System.Runtime.CompilerServices;

public static class ExtCollections
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T SmallestOrDefault<T>(this IEnumerable<T> list) where T : IComparable
    {
        T min = default(T);
        bool any = false;
        foreach (T t in list)
        {
            // The first item is the smallest so far, for value types too; an empty
            // sequence returns default. Only a CompareTo result of exactly -1 counts as smaller.
            if (!any || t.CompareTo(min) == -1)
            {
                min = t;
                any = true;
            }
        }
        return min;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T SmallestOrDefault<T,U>(this IEnumerable<T> list, Func<T, U> conv) where U : IComparable 
    {
        T min = default(T);
        foreach (T t in list)
        {
            // While min is null, the current item is taken without comparing. After that, an item
            // replaces min only when its converted key compares as exactly -1, so on ties the
            // earlier item is kept.
            if (min != null && conv(t).CompareTo(conv(min)) != -1)
            {
                continue;
            }
            min = t;
        }
        return min;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T Biggest<T>(this IEnumerable<T> list)
    {
        // Sorts the whole sequence in descending order with the default comparer and takes the
        // head. An empty input gives default(T).
        return (from b in list orderby b descending select b).FirstOrDefault<T>();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Mean(this IEnumerable<float> source)
    {
        // Enumerates the source twice. An empty source gives 0f / 0, which is float division and
        // yields NaN rather than throwing.
        return (source.Sum()) / source.Count();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void SafeAdd<X>(this List<X> dict, X value)
    {
        // The Contains check is a linear scan, so the list stays free of duplicates only for items
        // added through this method.
        if (!dict.Contains(value))
            dict.Add(value);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void RemoveAll<X>(this IList<X> list, IEnumerable<X> delete)
    {
        // Removes one occurrence per item in delete. A value held twice in the list must appear
        // twice in delete to be fully removed.
        foreach (X d in delete)
            list.Remove(d);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void AddReplace<X, Y>(this Dictionary<X, Y> dict, X key, Y value)
    {
        // Removing before Add keeps Add from throwing on an existing key, so the new value always
        // wins.
        if (dict.ContainsKey(key))
            dict.Remove(key);
        dict.Add(key, value);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Toggle<X>(this IList<X> dict, X key)
    {
        // Remove drops only the first occurrence, so a list that already holds duplicates still
        // keeps one after the toggle.
        if (dict.Contains(key))
            dict.Remove(key);
        else
            dict.Add(key);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T RandomOrDefault<T>(this IEnumerable<T> things)
    {
        // Copies into a list so the IList overload can pick an element by index.
        return things.ToList().RandomOrDefault();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T RandomOrDefault<T>(this IList<T> things)
    {
        // The random value is scaled by Count and floored. For example, 0.62 with five items gives
        // 3.1, which is index 3.
        return (things.Count() == 0) ? default(T) : things[Mathf.FloorToInt(UnityEngine.Random.value * things.Count)];
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IList<T> Shuffle<T>(this IList<T> things)
    {
        // Returns a new list in random order and leaves the input untouched. OrderBy draws one
        // random key per element.
        return things.OrderBy(r => UnityEngine.Random.value).ToList();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T Pop<T>(this IList<T> list)
    {
        if (list.Count == 0)
            return default(T);

        // Takes from the front of the list. Remove deletes the first equal item, which is this
        // one.
        var element = list.First<T>();
            list.Remove(element);
        return element;
    }


    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<T> In<T>(this IEnumerable<T> list, Rect rect) where T : MonoBehaviour
    {
        return list.Where(x => x.gameObject.In(rect));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void Log<T>(this IEnumerable<T> list)
    {
        // Joins the items with ", " through Cat. For an empty sequence Cat returns null.
        Debug.Log(list.Select(s => s.ToString()).Cat(", "));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<T> SelectComponents<T>(this IEnumerable<GameObject> list) where T : Component
    {
        // Objects that have no T component are dropped from the result.
        return list.Select(t => t.GetComponent<T>()).NotNull();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<T> NotNull<T>(this IEnumerable<T> list)
    {
        return list.Where(t => t != null);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool None<T>(this IEnumerable<T> list, Func<T, bool> condition)
    {
        return !list.Any(condition);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T element in source)
            action(element);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ForEach<T>(this IEnumerable<T> source, Action action)
	{
        // Both overloads run the action once per element and ignore the element. In the Func
        // overload below, the result is discarded.
        foreach (T element in source)
            action();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void ForEach<T, R>(this IEnumerable<T> source, Func<R> action)
	{
        foreach (T element in source)
            action();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<float> Normalize(this IEnumerable<float> list)
    {
        float sum = list.Sum();
        // The sum is computed now, but the division runs lazily on each enumeration. For example,
        // [1, 3] gives [0.25, 0.75].
        return list.Select(e => e / sum);
    }

    public static string Cat(this IEnumerable<string> list, string sep = "\n")
    {
        // An empty input returns null, not an empty string. For other input the separator goes
        // between items only, never after the last one.
        if (list.Count() == 0)
        {
            return null;
        }
        string r = string.Empty;
        var l = list.ToList();
        for (int i = 0; i < l.Count; i++)
        {
            r += l[i];
            if (i < l.Count - 1)
                r += sep;
        }
        return r;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T SafeGetByIndex<T>(this IEnumerable<T> list, int i)
    {
        // An index at or past the end gives default. A negative index passes this check, and
        // ElementAt then throws.
        if (list.Count() <= i)
            return default(T);
        return list.ElementAt(i);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool ContainsAny<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
    {
        // ContainsAny is false when list2 is empty, while ContainsAll below is true for an empty
        // list2.
        return list2.Any(s => list1.Contains(s));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool ContainsAll<T>(this IEnumerable<T> list1, IEnumerable<T> list2)
    {
        return list2.All(s => list1.Contains(s));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static IEnumerable<Y> As<X,Y>(this IEnumerable<X> list1) where Y : X
    {
        // The cast runs lazily and throws InvalidCastException during enumeration if an element is
        // not a Y.
        return list1.Select(s => (Y)s);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void SafeRemove<T>(this IList<T> list, T i)
    {
        // A null item is ignored instead of searched for.
        if (i != null && list.Contains(i))
            list.Remove(i);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void SafeRemove<T>(this IList<T> list, int i)
    {
        // A null list or an index at or past Count is ignored. A negative index reaches RemoveAt,
        // which throws.
        if (list != null)
            if (list.Count() > i)
                list.RemoveAt(i);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static U SafeGetByKey<T, U>(this IDictionary<T, U> list, T i)
    {
        return list.ContainsKey(i) ? list[i] : default(U);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static U GetOrCreate<T, U>(this IDictionary<T, U> list, T i, U def)
    {
        // def is stored only when the key is missing. The caller builds def on every call either
        // way.
        if (!list.ContainsKey(i))
            list.Add(i, def);
        return list[i];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T FirstComponent<T>(this IEnumerable<GameObject> list) where T : Component
    {
        // Returns the component from the first object in sequence order that has one, or null if
        // none do.
        foreach (var h in list)
        {
            var rr = h.GetComponent<T>();
            if (rr != null)
                return rr;
        }
        return null;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static U FirstNotNullOrDefault<T,U>(this IEnumerable<T> list, Func<T,U> conversion)
    {
        // Evaluation is lazy, so conversion stops at the first non-null result.
        return list.Select(conversion).NotNull().FirstOrDefault();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int IndexOf<T>(this IEnumerable<T> list, T elementToFind)
    {
        int i = 0;
        // The index is zero-based. A missing element throws ArgumentException instead of returning
        // -1.
        foreach (T element in list)
        {
            if (element.Equals(elementToFind))
                return i;
            i++;
        }
        throw new ArgumentException(string.Format("Element {0} not found", elementToFind));
    }
}
