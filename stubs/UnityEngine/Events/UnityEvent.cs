// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent and
// UnityEvent<T0>. An event holds the persistent calls the inspector keeps (a target object, its
// method, and a constant argument or the event's own value; set by the prefab loader or, for a
// scene the host builds, by UnityEditor.Events.UnityEventTools) and the listeners added from code.
// Invoke runs the persistent calls first, then the listeners, in order. A call that throws is
// logged and the others still run, as in Unity; a persistent call whose target is destroyed is
// skipped.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // One inspector entry: target.method(), target.method(argument), or target.method(the event's value).
    internal sealed class PersistentCall
    {
        internal Object m_Target;
        internal string m_MethodName;
        internal bool m_HasArgument;
        internal object m_Argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>();
        internal readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void AddCall(Delegate call) { if (call != null) m_Calls.Add(call); }

        public void RemoveAllListeners() { m_Calls.Clear(); }

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }

        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].m_MethodName; }

        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].m_Target; }

        // The event's own value type, or null for a UnityEvent with none.
        internal Type ArgumentType
        {
            get
            {
                for (Type t = GetType(); t != null; t = t.BaseType)
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(UnityEvent<>)) return t.GetGenericArguments()[0];
                return null;
            }
        }

        // The public method the inspector would list: by name, taking the constant's type, the
        // event's value type, or nothing.
        internal static MethodInfo FindMethod(Type target, string name, Type argType)
        {
            foreach (MethodInfo m in target.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != name) continue;
                ParameterInfo[] ps = m.GetParameters();
                if (argType == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType)) return m;
            }
            return null;
        }

        // The method an entry calls: one taking its constant, else one taking the event's value,
        // else (with no constant) one taking nothing; null when there is none.
        MethodInfo Resolve(Object target, string method, bool hasArgument, object argument)
        {
            Type argType = hasArgument ? (argument == null ? typeof(string) : argument.GetType()) : ArgumentType;
            return FindMethod(target.GetType(), method, argType) ?? (hasArgument ? null : FindMethod(target.GetType(), method, null));
        }

        internal void AddPersistentCall(Object target, string method, bool hasArgument, object argument)
        {
            if (target == null || Resolve(target, method, hasArgument, argument) == null)
                throw new ArgumentException("no public method " + (target == null ? "?" : target.GetType().Name) + "." + method + " for this event");
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = method, m_HasArgument = hasArgument, m_Argument = argument });
        }

        protected void InvokeCalls(object value, Action<Delegate> call)
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray())
            {
                if (Object.IsNullOrDestroyed(p.m_Target)) continue;
                try
                {
                    MethodInfo m = Resolve(p.m_Target, p.m_MethodName, p.m_HasArgument, p.m_Argument);
                    m.Invoke(p.m_Target, m.GetParameters().Length == 0 ? null : new object[] { p.m_HasArgument ? p.m_Argument : value });
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Debug.LogException(e); }
            }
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
        public void Invoke() { InvokeCalls(null, d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0) { InvokeCalls(arg0, d => ((UnityAction<T0>)d)(arg0)); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// The editor's way to add an inspector entry to an event, for the scenes the host builds in
    /// code (a prefab file lists its entries itself): the delegate names the target and the method.
    /// </summary>
    public static class UnityEventTools
    {
        static Object Target(Delegate call)
        {
            return call.Target as Object ?? throw new ArgumentException("a persistent call's target is an engine object");
        }

        public static void AddPersistentListener(UnityEventBase unityEvent, UnityAction call) { unityEvent.AddPersistentCall(Target(call), call.Method.Name, false, null); }
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) { unityEvent.AddPersistentCall(Target(call), call.Method.Name, false, null); }
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) { unityEvent.AddPersistentCall(Target(call), call.Method.Name, true, argument); }
        public static void AddFloatPersistentListener(UnityEventBase unityEvent, UnityAction<float> call, float argument) { unityEvent.AddPersistentCall(Target(call), call.Method.Name, true, argument); }
        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument) { unityEvent.AddPersistentCall(Target(call), call.Method.Name, true, argument); }
        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument) { unityEvent.AddPersistentCall(Target(call), call.Method.Name, true, argument); }
    }
}
