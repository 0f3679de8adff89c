// Replacement for UniRx: AddTo(Component/GameObject) disposing on the GameObject's OnDestroy, and UniRx.Triggers.OnEnableAsObservable, through hidden trigger components.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            if (component == null) { disposable.Dispose(); return disposable; }
            return disposable.AddTo(component.gameObject);
        }

        /// <summary>Disposed when the GameObject is destroyed; at once if it is null or already destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null) { disposable.Dispose(); return disposable; }
            var trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.Hold(disposable);
            return disposable;
        }
    }
}

namespace UniRx.Triggers
{
    // The triggers keep their state outside the component (keyed by the instance), so a clone made by
    // Object.Instantiate, which copies fields, starts with none of the original's subscriptions.

    internal sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        static readonly ConditionalWeakTable<ObservableDestroyTrigger, List<IDisposable>> held = new ConditionalWeakTable<ObservableDestroyTrigger, List<IDisposable>>();

        internal void Hold(IDisposable d)
        {
            if (this == null) { d.Dispose(); return; }
            if (!held.TryGetValue(this, out var list))
            {
                held.Add(this, list = new List<IDisposable>());
                // Added to an inactive GameObject: no Awake, so no OnDestroy either; watch for its destruction instead.
                if (!gameObject.activeInHierarchy) FrameDriver.Run(() => { if (this != null) return true; OnDestroy(); return false; }, true);
            }
            list.Add(d);
        }

        void OnDestroy()
        {
            if (!held.TryGetValue(this, out var list)) return;
            held.Remove(this);
            foreach (var d in list) d.Dispose();
        }
    }

    internal sealed class ObservableEnableTrigger : MonoBehaviour
    {
        static readonly ConditionalWeakTable<ObservableEnableTrigger, Subject<Unit>> subjects = new ConditionalWeakTable<ObservableEnableTrigger, Subject<Unit>>();

        internal IObservable<Unit> Enabled => subjects.GetValue(this, _ => new Subject<Unit>());

        void OnEnable() { if (subjects.TryGetValue(this, out var s)) s.OnNext(Unit.Default); }
    }

    public static class ObservableTriggerExtensions
    {
        /// <summary>Emits on each later OnEnable of the component's GameObject; nothing for its current state.</summary>
        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            if (component == null) return new AnonObservable<Unit>(o => { o.OnCompleted(); return null; });
            var go = component.gameObject;
            var trigger = go.GetComponent<ObservableEnableTrigger>();
            if (trigger == null) trigger = go.AddComponent<ObservableEnableTrigger>();
            return trigger.Enabled;
        }
    }
}
