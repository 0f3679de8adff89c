// Replacement for UniRx: ReactiveCollection<T> with its add/remove/count events (raised synchronously inside Add/Remove/Clear).
using System;
using System.Collections.ObjectModel;

namespace UniRx
{
    public readonly struct CollectionAddEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionAddEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    public readonly struct CollectionRemoveEvent<T>
    {
        public int Index { get; }
        public T Value { get; }
        public CollectionRemoveEvent(int index, T value) { Index = index; Value = value; }
        public override string ToString() => $"Index:{Index} Value:{Value}";
    }

    /// <summary>
    /// A Collection&lt;T&gt; (so exactly one public Add, Contains and Remove, as DynamicObjectRepo's reflection needs).
    /// Add raises ObserveAdd then ObserveCountChanged, Remove raises ObserveRemove then ObserveCountChanged, both after
    /// the list has changed; Clear raises only ObserveCountChanged(0), and only if the list was not empty.
    /// </summary>
    [Serializable]
    public class ReactiveCollection<T> : Collection<T>
    {
        [NonSerialized] Subject<CollectionAddEvent<T>> added;
        [NonSerialized] Subject<CollectionRemoveEvent<T>> removed;
        [NonSerialized] Subject<int> countChanged;

        public ReactiveCollection() { }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added?.OnNext(new CollectionAddEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            removed?.OnNext(new CollectionRemoveEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void ClearItems()
        {
            var had = Count > 0;
            base.ClearItems();
            if (had) countChanged?.OnNext(0);
        }

        public IObservable<CollectionAddEvent<T>> ObserveAdd() => added ??= new Subject<CollectionAddEvent<T>>();
        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => removed ??= new Subject<CollectionRemoveEvent<T>>();
        public IObservable<int> ObserveCountChanged() => countChanged ??= new Subject<int>();
    }
}
