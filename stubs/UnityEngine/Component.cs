// Stands in for Unity's engine: Component, Behaviour and MonoBehaviour (coroutines and Invoke).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_pending;
        internal GameObject m_gameObject;
        internal bool m_awoken;
        internal bool m_enabledState;
        internal bool m_started;

        public Component() { m_gameObject = s_pending; }

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return m_gameObject.GetComponentInParent<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                    return;
                m_enabled = value;
                EngineHost.Refresh(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            return Begin((IEnumerator)m.Invoke(this, args), methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (!m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            EngineHost.s_coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_owner, this))
                routine.m_done = true;
        }

        public void StopCoroutine(IEnumerator routine) { Stop(c => c.m_routine == routine); }
        public void StopCoroutine(string methodName) { Stop(c => c.m_methodName == methodName); }
        public void StopAllCoroutines() { Stop(c => true); }

        void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in EngineHost.s_coroutines)
            {
                if (ReferenceEquals(c.m_owner, this) && match(c))
                    c.m_done = true;
            }
        }

        /// <summary>Calls the named method after time seconds, then every repeatRate seconds if above 0.</summary>
        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.s_invokes.Add(new EngineHost.Invocation
            {
                owner = this, method = methodName, time = EngineHost.s_time + time, rate = repeatRate
            });
        }

        public void CancelInvoke() { EngineHost.s_invokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }
        public void CancelInvoke(string methodName) { EngineHost.s_invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
        public bool IsInvoking() { return EngineHost.s_invokes.Exists(i => ReferenceEquals(i.owner, this)); }
        public bool IsInvoking(string methodName) { return EngineHost.s_invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
    }
}
