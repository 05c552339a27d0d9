// Stand-in for the game engine (not the engine; renders nothing): UnityEvent and UnityAction (run-time listeners only).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners sit in one list on the base class, and Invoke calls a copy of it in the order they
    /// were added, so changes made during a call apply from the next Invoke.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_Calls = new List<Delegate>();
        public void RemoveAllListeners() => m_Calls.Clear();
        internal void Add(Delegate d) { if (d != null) m_Calls.Add(d); }
        internal void Remove(Delegate d) { if (d != null) m_Calls.RemoveAll(c => Equals(c.Target, d.Target) && c.Method == d.Method); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (Delegate d in m_Calls.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (Delegate d in m_Calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }

}
