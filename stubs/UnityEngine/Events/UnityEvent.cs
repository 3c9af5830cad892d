// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent and
// UnityEvent<T0>: listeners added from code, called in order on Invoke. A listener that throws is
// logged and the others still run, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }

        public void RemoveAllListeners() { m_Calls.Clear(); }

        protected void InvokeCalls(Action<Delegate> call)
        {
            foreach (Delegate d in m_Calls.ToArray())
            {
                try { call(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void Invoke() { InvokeCalls(d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0) { InvokeCalls(d => ((UnityAction<T0>)d)(arg0)); }
    }
}
