// Stands in for Unity's engine: coroutine handles and the instructions a coroutine can yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    /// <summary>Yielded, it holds the coroutine while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>Yielded, it holds the coroutine until isDone.</summary>
    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>
    /// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what the
    /// top one waits for.
    /// </summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_owner;
        internal bool m_done;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        double m_until;
        int m_frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }

        internal bool Ready(bool endOfFrame)
        {
            if (m_done || (m_wait is WaitForEndOfFrame) != endOfFrame)
                return false;
            if (m_wait is WaitForSeconds)
                return EngineHost.s_time >= m_until;
            if (m_wait is Coroutine c)
                return c.m_done;
            if (m_wait is AsyncOperation op)
                return op.isDone;
            return endOfFrame || Time.frameCount > m_frame;
        }

        /// <summary>Runs the coroutine to its next yield; an exception is logged and ends it, as in Unity.</summary>
        internal void Advance()
        {
            while (!m_done && m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!more)
                {
                    m_stack.Pop();
                    continue;
                }
                m_wait = top.Current;
                if (m_wait is IEnumerator nested)
                {
                    m_stack.Push(nested);
                    continue;
                }
                m_frame = Time.frameCount;
                if (m_wait is WaitForSeconds w)
                    m_until = EngineHost.s_time + w.m_seconds - 1e-6;
                return;
            }
            m_done = true;
        }
    }
}
