// Stand-in for the Unity engine (UnityEngine.Events: UnityAction, UnityEvent, UnityEvent<T0>): runtime listeners called in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Runtime listeners only (no persistent calls). The list is not serialized, so a serialized copy starts empty, as in Unity.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> calls;
        List<Delegate> Calls => calls ??= new List<Delegate>();

        protected void AddCall(Delegate d) { if (d != null) Calls.Add(d); }
        protected void RemoveCall(Delegate d) => Calls.RemoveAll(c => c.Equals(d));
        public void RemoveAllListeners() => Calls.Clear();
        /// <summary>Listeners added or removed during an Invoke take effect from the next Invoke.</summary>
        protected Delegate[] Snapshot() => Calls.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (var d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
