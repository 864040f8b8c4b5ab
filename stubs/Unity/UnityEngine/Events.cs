// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent (runtime listeners added
// in code, plus persistent listeners, i.e. the ones a saved scene wires in the inspector, which
// Instantiate copies and retargets to the copied objects).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> m_Persistent = new List<Delegate>();
        [NonSerialized] internal List<Delegate> m_Runtime = new List<Delegate>();

        /// <summary>Removes the listeners added in code; persistent ones stay, as in Unity.</summary>
        public void RemoveAllListeners() => m_Runtime.Clear();

        protected void AddPersistent(Delegate d) => m_Persistent.Add(d);
        protected void Add(Delegate d) { if (d != null) m_Runtime.Add(d); }
        protected void Remove(Delegate d)
        {
            var i = m_Runtime.FindLastIndex(x => Equals(x, d));
            if (i >= 0) m_Runtime.RemoveAt(i);
        }
        protected Delegate[] Calls() => m_Persistent.Concat(m_Runtime).ToArray();

        internal UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in m_Persistent)
                copy.m_Persistent.Add(Retarget(d, map));
            return copy;
        }

        internal static Delegate Retarget(Delegate d, Dictionary<Object, Object> map) =>
            d.Target is Object o && map.TryGetValue(o, out var n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method)
            : d.Target is IStaticCall s ? s.Retarget(map) : d;
    }

    internal interface IStaticCall { Delegate Retarget(Dictionary<Object, Object> map); }

    /// <summary>A persistent call with the argument saved beside it (the inspector's static parameter).</summary>
    internal sealed class StaticCall<T> : IStaticCall
    {
        readonly UnityAction<T> m_Call; readonly T m_Argument;
        internal StaticCall(UnityAction<T> call, T argument) { m_Call = call; m_Argument = argument; }
        internal void Invoke() => m_Call(m_Argument);
        public Delegate Retarget(Dictionary<Object, Object> map) => new UnityAction(new StaticCall<T>((UnityAction<T>)UnityEventBase.Retarget(m_Call, map), m_Argument).Invoke);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        /// <summary>Wires a listener as a saved scene does (Unity does it in the editor); Instantiate copies it onto the copy.</summary>
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);
        /// <summary>Wires a listener that is called with the argument saved with it.</summary>
        public void AddPersistentListener<T>(UnityAction<T> call, T argument) => AddPersistent(new UnityAction(new StaticCall<T>(call, argument).Invoke));
        public void Invoke() { foreach (UnityAction c in Calls()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void AddPersistentListener(UnityAction<T0> call) => AddPersistent(call);
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);
        public void Invoke(T0 arg0)
        {
            foreach (var c in Calls()) if (c is UnityAction<T0> a) a(arg0); else ((UnityAction)c)();
        }
    }
}
