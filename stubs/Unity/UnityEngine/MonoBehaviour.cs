// Stand-in for UnityEngine.MonoBehaviour (coroutines, Invoke), the yield instructions
// (WaitForSeconds, WaitForSecondsRealtime, WaitUntil, WaitWhile, WaitForEndOfFrame,
// WaitForFixedUpdate, CustomYieldInstruction), Coroutine and AsyncOperation. Coroutines are
// stepped by PlayerLoopRunner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float m_Seconds; public WaitForSeconds(float seconds) => m_Seconds = seconds; }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) => m_Predicate = predicate;
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) => m_Predicate = predicate;
        public override bool keepWaiting => m_Predicate();
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float m_WaitUntil = -1f;
        public WaitForSecondsRealtime(float time) => waitTime = time;
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                var wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }
    }

    /// <summary>A running coroutine; also a yield instruction that waits for it to finish.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_LastFrame;
        internal bool m_Done;
    }

    /// <summary>An operation that finishes on a later frame; yield it in a coroutine to wait for it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        /// <summary>Raised on the main thread when done; a handler added after that runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }
        internal void Complete()
        {
            if (isDone) return;
            progress = 1f; isDone = true;
            var c = m_Completed; m_Completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>
    /// Unity's MonoBehaviour also offers InvokeRepeating, StartCoroutine and StopCoroutine by
    /// method name, and print. This stub has none of them, so calls to these members will not
    /// compile against it.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.IsLiveAndActive)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return PlayerLoopRunner.StartCoroutine(this, routine);
        }
        public void StopCoroutine(Coroutine routine) => PlayerLoopRunner.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => PlayerLoopRunner.StopCoroutines(this, c => c.m_Routine == routine);
        public void StopAllCoroutines() => PlayerLoopRunner.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => PlayerLoopRunner.AddInvoke(this, methodName, time);
        public void CancelInvoke() => PlayerLoopRunner.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => PlayerLoopRunner.CancelInvoke(this, methodName);
        public bool IsInvoking() => PlayerLoopRunner.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => PlayerLoopRunner.IsInvoking(this, methodName);
    }
}
