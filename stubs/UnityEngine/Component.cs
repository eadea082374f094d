// Stands in for Unity's engine: Component, Behaviour and MonoBehaviour (coroutines and Invoke).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;
        internal bool m_enabledState;
        internal bool m_started;

        /// <summary>
        /// The stored object is still returned after this component is destroyed, while Unity
        /// throws MissingReferenceException.
        /// </summary>
        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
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
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            EngineHost.s_coroutines.Add(c);
            c.Advance();
            return c;
        }

        /// <summary>The named method's coroutine; a parameter it takes gets null.</summary>
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, new object[m.GetParameters().Length]));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_owner, this))
                routine.m_done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineHost.s_coroutines)
            {
                if (ReferenceEquals(c.m_owner, this))
                    c.m_done = true;
            }
        }

        /// <summary>Calls the named method after time seconds.</summary>
        public void Invoke(string methodName, float time)
        {
            EngineHost.s_invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, time = EngineHost.s_time + time });
        }

        public void CancelInvoke() { EngineHost.s_invokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }
    }
}
