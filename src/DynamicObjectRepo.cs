/*
 * Keeps one UniRx ReactiveCollection per exact runtime type and builds it by reflection the first
 * time that type is asked for or added to, so observers can watch the live objects of one type.
 * The factory adds controllers here and the destroyer removes behaviours, and both are keyed by
 * component.GetType().
 */
using System;
using System.Collections.Generic;
using UniRx;
using Zenject;

[Bind]
public class DynamicObjectRepo
{
    /// <summary>
    /// Each value is a ReactiveCollection of its key type, stored as object; that pairing is what
    /// lets the cast in GetList&lt;T&gt; succeed.
    /// </summary>
    private Dictionary<Type, object> collections = new Dictionary<Type, object>();

    public DynamicObjectRepo()
    {
    }

    public ReactiveCollection<T> GetList<T>()
    {
        CreateListIfRequired(typeof(T));
        return (ReactiveCollection<T>)collections[typeof(T)];
    }

    public object GetList(Type type)
    {
        CreateListIfRequired(type);
        return collections[type];
    }

    void CreateListIfRequired(Type type)
    {
        if (!collections.ContainsKey(type))
        {
            var o = typeof(ReactiveCollection<>).MakeGenericType(type).GetConstructor(Type.EmptyTypes)
                .Invoke(new object[] { });
            collections.Add(type, o);
        }
    }

    internal void Add(object component)
    {
        // A subclass instance lands only in the list for its own concrete type, never in a list
        // for a base type.
        CreateListIfRequired(component.GetType());
        var mi = typeof(ReactiveCollection<>).MakeGenericType(component.GetType()).GetMethod("Add");
        mi.Invoke(collections[component.GetType()], new[] {component});
    }

    internal void Remove(object component)
    {
        var T = component.GetType();
        // Unknown types are skipped without creating an empty list.
        if (collections.ContainsKey(T))
        {
            var list = GetList(T);
            var mi = typeof(ReactiveCollection<>).MakeGenericType(T).GetMethod("Contains");
            if ((bool) mi.Invoke(list, new[] {component}))
            {
                mi = typeof(ReactiveCollection<>).MakeGenericType(T).GetMethod("Remove");
                mi.Invoke(list, new[] {component});
            }
        }
    }
}
