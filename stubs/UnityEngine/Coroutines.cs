// Engine stand-in: coroutines and what they can wait on (seconds, conditions, frames, other coroutines, async operations).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0f) m_until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_until) return true;
                m_until = -1f; return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_predicate;
        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => m_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        internal float m_progress;
        internal Action m_onActivate;   // the work done once allowed (scene loads), then isDone
        Action<AsyncOperation> m_completed;
        public bool isDone => m_done;
        public float progress => m_done ? 1f : m_progress;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (m_done) value(this); else m_completed += value; }
            remove { m_completed -= value; }
        }
        internal void Complete()
        {
            if (m_done) return;
            m_progress = 1f; m_done = true;
            m_completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        int m_waitFrame;
        float m_waitUntil;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner; m_root = routine;
            m_stack.Push(routine);
            Lifecycle.s_coroutines.Add(this);
        }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines?.Remove(this);
            Lifecycle.s_coroutines.Remove(this);
        }

        // Runs the routine up to its next yield (nested routines run inside it).
        internal void Step()
        {
            while (!m_done)
            {
                var top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, m_owner); Stop(); return; }
                if (m_done) return;
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                m_wait = y; m_waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) m_waitUntil = Time.time + w.m_Seconds;
                return;
            }
        }

        bool Due(Phase phase)
        {
            switch (m_wait)
            {
                case WaitForFixedUpdate _: return phase == Phase.FixedUpdate;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= m_waitUntil && Time.frameCount > m_waitFrame;
                case Coroutine c: return phase == Phase.Update && c.m_done;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                default: return phase == Phase.Update && Time.frameCount > m_waitFrame;
            }
        }

        internal static void Resume(Phase phase)
        {
            foreach (var c in Lifecycle.s_coroutines.ToArray())
                if (!c.m_done && c.Due(phase)) c.Step();
        }
    }
}
