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
                copy.m_Persistent.Add(d.Target is Object o && map.TryGetValue(o, out var n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method) : d);
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        /// <summary>Wires a listener as a saved scene does (Unity does it in the editor); Instantiate copies it onto the copy.</summary>
        public void AddPersistentListener(UnityAction call) => AddPersistent(call);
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
