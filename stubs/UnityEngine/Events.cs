// Stands in for Unity's engine: UnityEvent and UnityAction (UnityEngine.Events).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// A call wired as a scene wires it: a target object's method by name, given the event's
    /// arguments, or argument when one is set. Cloning points target into the clone.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;
    }

    /// <summary>
    /// Listeners live in plain lists: runtime ones (AddListener) and persistent ones (the scene's
    /// wiring, which RemoveAllListeners keeps, as in Unity). Invoke calls persistent ones first.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> m_persistentCalls = new List<PersistentCall>();
        List<Delegate> m_calls = new List<Delegate>();

        /// <summary>Wires target's method by name, as the scene does; with argument, it is passed instead of the event's.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            m_persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        }

        public void AddPersistentListener(Object target, string methodName, object argument)
        {
            m_persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });
        }

        public void RemoveAllListeners() { m_calls.Clear(); }

        protected void AddCall(Delegate call) { m_calls.Add(call); }
        /// <summary>
        /// Removes only the first matching delegate, so a listener added twice stays once; Unity's
        /// RemoveListener drops every runtime call with that target and method.
        /// </summary>
        protected void RemoveCall(Delegate call) { m_calls.Remove(call); }

        protected void InvokeAll(object[] args)
        {
            foreach (PersistentCall call in m_persistentCalls.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                object[] pass = call.hasArgument ? new object[] { call.argument } : args;
                MethodInfo m = Find(call.target.GetType(), call.methodName, pass);
                if (m == null && pass.Length > 0)
                {
                    pass = new object[0];
                    m = Find(call.target.GetType(), call.methodName, pass);
                }
                if (m == null)
                {
                    throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                }
                Call(() => m.Invoke(call.target, pass));
            }
            foreach (Delegate d in m_calls.ToArray())
            {
                Call(() => d.DynamicInvoke(args));
            }
        }

        static void Call(Action a)
        {
            try
            {
                a();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        static MethodInfo Find(Type type, string name, object[] args)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && Fits(m.GetParameters(), args))
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        static bool Fits(ParameterInfo[] ps, object[] args)
        {
            if (ps.Length != args.Length)
            {
                return false;
            }
            for (int i = 0; i < ps.Length; i++)
            {
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { InvokeAll(new object[0]); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
        public void Invoke(T0 arg0) { InvokeAll(new object[] { arg0 }); }
    }
}
