// Stand-in for UnityEngine.Events (plain, headless): UnityAction delegates and UnityEvent /
// UnityEvent<T0> with runtime listeners only (no persistent, inspector-bound calls).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // The listener list is not serialized: a copy made by Instantiate starts with no listeners.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> listeners;

        private List<Delegate> List => listeners ??= new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) List.Add(d); }

        // A snapshot, so listeners added during Invoke do not disturb the loop.
        protected Delegate[] Snapshot() => List.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (var d in Snapshot()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
