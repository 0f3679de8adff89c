// Replacement for UniRx: Unit, FrameCountType, Subject<T>, ReactiveProperty<T>/BoolReactiveProperty, and the small internal observable/observer/disposable helpers.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit Default = default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    public enum FrameCountType { Update }

    /// <summary>Runs its action once, on the first Dispose.</summary>
    internal sealed class Disp : IDisposable
    {
        Action action;
        public Disp(Action action) { this.action = action; }
        public void Dispose() { var a = action; action = null; a?.Invoke(); }
        public static IDisposable Empty => new Disp(null);
        public static IDisposable All(params IDisposable[] ds) => new Disp(() => { foreach (var d in ds) d?.Dispose(); });
    }

    internal sealed class AnonObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer) ?? Disp.Empty;
    }

    /// <summary>Without an onError the error is rethrown to the caller, as UniRx's Subscribe(onNext) does.</summary>
    internal sealed class AnonObserver<T> : IObserver<T>
    {
        readonly Action<T> next; readonly Action<Exception> error; readonly Action completed;
        public AnonObserver(Action<T> next, Action<Exception> error = null, Action completed = null) { this.next = next; this.error = error; this.completed = completed; }
        public void OnNext(T value) => next?.Invoke(value);
        public void OnError(Exception e) { if (error != null) error(e); else ExceptionDispatchInfo.Capture(e).Throw(); }
        public void OnCompleted() => completed?.Invoke();
    }

    /// <summary>Hot subject: OnNext reaches the observers subscribed at that moment, synchronously, in subscription order; a throwing observer's exception goes to the OnNext caller.</summary>
    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        /// <summary>
        /// This stub's Subject has no Dispose, unlike UniRx, whose Subject&lt;T&gt; is IDisposable
        /// and throws ObjectDisposedException from its calls once disposed; here it only stops
        /// after OnError or OnCompleted.
        /// </summary>
        IObserver<T>[] observers = Array.Empty<IObserver<T>>();
        bool stopped; Exception error;

        public void OnNext(T value) { if (!stopped) foreach (var o in observers) o.OnNext(value); }
        public void OnError(Exception e) { if (stopped) return; stopped = true; error = e; var os = observers; observers = Array.Empty<IObserver<T>>(); foreach (var o in os) o.OnError(e); }
        public void OnCompleted() { if (stopped) return; stopped = true; var os = observers; observers = Array.Empty<IObserver<T>>(); foreach (var o in os) o.OnCompleted(); }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped) { if (error != null) observer.OnError(error); else observer.OnCompleted(); return Disp.Empty; }
            var list = new List<IObserver<T>>(observers) { observer };
            observers = list.ToArray();
            return new Disp(() =>
            {
                var i = Array.IndexOf(observers, observer);
                if (i < 0) return;
                var l = new List<IObserver<T>>(observers); l.RemoveAt(i); observers = l.ToArray();
            });
        }
    }

    /// <summary>Pushes its current value to each new subscriber; setting Value notifies only when it changes.</summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField] T value;
        [NonSerialized] Subject<T> changed;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                changed?.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            var d = (changed ??= new Subject<T>()).Subscribe(observer);
            observer.OnNext(value);
            return d;
        }

        public override string ToString() => value == null ? "null" : value.ToString();
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool> { }
}
