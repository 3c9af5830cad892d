// Stand-in for Unity's coroutine types (Coroutine, YieldInstruction, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, CustomYieldInstruction, AsyncOperation) and the
// scheduler that resumes them on the frame loop.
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

    // A yield instruction whose coroutine waits while keepWaiting is true (checked once a frame).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntilTime = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait) m_WaitUntilTime = -1f;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntilTime = -1f; }
    }

    // A background operation (scene load, unload of unused assets); the frame loop advances it.
    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;
        internal Func<AsyncOperation, bool> m_Tick;

        public bool isDone { get { return m_IsDone; } }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            m_IsDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Nested, Operation, Done }

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal Coroutine m_Parent;      // the coroutine waiting for this one to finish
        internal Wait m_Wait;
        internal int m_WaitFrame;
        internal float m_WaitUntil;
        internal Coroutine m_WaitFor;
        internal AsyncOperation m_Operation;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal bool m_Running;

        Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
        }

        internal bool IsDone { get { return m_Wait == Wait.Done; } }

        // Runs the routine up to its first yield now, as Unity does, then schedules it.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine(owner, routine, methodName);
            owner.m_Coroutines.Add(c);
            EngineLoop.s_Coroutines.Add(c);
            c.Resume();
            return c;
        }

        static Coroutine StartNested(Coroutine parent, IEnumerator routine)
        {
            Coroutine c = new Coroutine(parent.m_Owner, routine, null);
            c.m_Parent = parent;
            parent.m_Owner.m_Coroutines.Add(c);
            EngineLoop.s_Coroutines.Add(c);
            parent.m_Wait = Wait.Nested;
            parent.m_WaitFor = c;
            c.Resume();
            return c;
        }

        internal void Stop()
        {
            if (m_Wait == Wait.Done) return;
            // A routine waiting on a nested one stops it too.
            if (m_Wait == Wait.Nested && m_WaitFor != null && m_WaitFor.m_Parent == this) m_WaitFor.Stop();
            Finish(false);
        }

        void Finish(bool resumeWaiters)
        {
            m_Wait = Wait.Done;
            m_Owner.m_Coroutines.Remove(this);
            EngineLoop.s_Coroutines.Remove(this);
            if (!resumeWaiters) return;
            Coroutine parent = m_Parent;
            m_Parent = null;
            if (parent != null && parent.m_Wait == Wait.Nested && parent.m_WaitFor == this) parent.Resume();
            Coroutine[] waiters = m_Waiters.ToArray();
            m_Waiters.Clear();
            foreach (Coroutine w in waiters)
                if (w.m_Wait == Wait.Nested && w.m_WaitFor == this) w.Resume();
        }

        // Advances the routine to its next yield and records what it waits for.
        internal void Resume()
        {
            if (m_Wait == Wait.Done || m_Running) return;
            if (m_Owner.m_Destroyed || !m_Owner.gameObject.activeInHierarchy) { Stop(); return; }
            m_Wait = Wait.None;
            m_WaitFor = null;
            m_Operation = null;
            bool more;
            m_Running = true;
            try
            {
                more = m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                m_Running = false;
                Debug.LogException(e, m_Owner);
                Finish(false);
                return;
            }
            m_Running = false;
            if (m_Wait == Wait.Done) return; // stopped from inside its own body
            if (!more) { Finish(true); return; }
            object y = m_Routine.Current;
            m_WaitFrame = Time.frameCount;
            if (y == null) { m_Wait = Wait.NextFrame; return; }
            if (y is WaitForSeconds ws) { m_Wait = Wait.Seconds; m_WaitUntil = Time.time + ws.m_Seconds; return; }
            if (y is WaitForEndOfFrame) { m_Wait = Wait.EndOfFrame; return; }
            if (y is Coroutine other)
            {
                if (other.IsDone) { Resume(); return; }
                m_Wait = Wait.Nested;
                m_WaitFor = other;
                other.m_Waiters.Add(this);
                return;
            }
            if (y is AsyncOperation op)
            {
                if (op.isDone) { Resume(); return; }
                m_Wait = Wait.Operation;
                m_Operation = op;
                return;
            }
            if (y is IEnumerator nested) { StartNested(this, nested); return; }
            m_Wait = Wait.NextFrame;
        }
    }
}
