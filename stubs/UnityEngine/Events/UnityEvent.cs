// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction): runtime listeners and
// simple persistent calls (a target and a method name, as a scene wires them) invoked in order.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // A call set up as the inspector would: Instantiate copies it, pointing at the copied target.
    [Serializable]
    internal class PersistentCall
    {
        public Object m_Target;
        public string m_MethodName;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> runtimeCalls = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;

        // Host-side: wires a method of target by name, as a scene or prefab would. The method takes
        // no argument, or the event's argument.
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName });
        }

        // Persistent calls first, then runtime listeners, as Unity does; a destroyed target is skipped.
        internal void InvokeAll(object[] args, Action<Delegate> runtime)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                CallByName(call.m_Target, call.m_MethodName, args);
            }
            foreach (var d in runtimeCalls.ToArray()) runtime(d);
        }

        static void CallByName(Object target, string name, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            MethodInfo withArg = null;
            MethodInfo noArg = null;
            for (Type t = target.GetType(); t != null && withArg == null && noArg == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) noArg = m;
                    else if (ps.Length == 1 && args.Length == 1 && (args[0] == null || ps[0].ParameterType.IsInstanceOfType(args[0]))) withArg = m;
                }
            }
            MethodInfo found = withArg ?? noArg;
            if (found == null)
            {
                Debug.LogError($"UnityEvent: no method '{name}' on {target.GetType().Name}.");
                return;
            }
            try
            {
                found.Invoke(target, found == withArg ? args : null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke() => InvokeAll(Array.Empty<object>(), d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => runtimeCalls.Add(call);

        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
    }
}
