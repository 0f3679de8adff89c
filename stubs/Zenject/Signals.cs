// Replacement for Zenject: old-style signals (Signal<TDerived, ...>, DeclareSignal, Fire, Listen/Unlisten, AsObservable over UniRx).
using System;
using System.Collections.Generic;
using UniRx;

namespace Zenject
{
    /// <summary>Listeners and the observable belong to the signal instance (one per declared class per container).</summary>
    public abstract class SignalBase<TAction, TValue> where TAction : Delegate
    {
        readonly List<TAction> listeners = new List<TAction>();
        Subject<TValue> subject;

        /// <summary>Only fires after subscribing are seen.</summary>
        public IObservable<TValue> AsObservable => subject ??= new Subject<TValue>();

        public void Listen(TAction listener)
        {
            if (listeners.Contains(listener)) throw new ZenjectException($"Tried to add the same listener twice to signal '{GetType().Name}'");
            listeners.Add(listener);
        }

        public void Unlisten(TAction listener)
        {
            if (!listeners.Remove(listener)) throw new ZenjectException($"Tried to remove a listener that was not added to signal '{GetType().Name}'");
        }

        /// <summary>Listeners in the order added (over a copy), then the observable's subscribers; a throwing handler stops the rest.</summary>
        protected void Raise(Action<TAction> call, TValue value)
        {
            foreach (var l in listeners.ToArray()) call(l);
            subject?.OnNext(value);
        }
    }

    public class Signal<TDerived> : SignalBase<Action, Unit>
    {
        public void Fire() => Raise(a => a(), Unit.Default);
    }

    public class Signal<TDerived, TParam1> : SignalBase<Action<TParam1>, TParam1>
    {
        public void Fire(TParam1 p1) => Raise(a => a(p1), p1);
    }

    public class Signal<TDerived, TParam1, TParam2> : SignalBase<Action<TParam1, TParam2>, Tuple<TParam1, TParam2>>
    {
        public void Fire(TParam1 p1, TParam2 p2) => Raise(a => a(p1, p2), Tuple.Create(p1, p2));
    }

    public class Signal<TDerived, TParam1, TParam2, TParam3> : SignalBase<Action<TParam1, TParam2, TParam3>, Tuple<TParam1, TParam2, TParam3>>
    {
        public void Fire(TParam1 p1, TParam2 p2, TParam3 p3) => Raise(a => a(p1, p2, p3), Tuple.Create(p1, p2, p3));
    }

    public static class SignalExtensions
    {
        /// <summary>Binds the signal class cached: one instance per container, shared by every injectee.</summary>
        public static void DeclareSignal<TSignal>(this DiContainer container) => container.Bind<TSignal>().AsCached();
    }
}
