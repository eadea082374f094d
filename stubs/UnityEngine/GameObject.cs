// Stands in for Unity's engine: GameObject, a named, activatable holder of components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroy;

        /// <summary>A root object with a Transform (a RectTransform when one is in components).</summary>
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            AddNew(typeof(Transform));
            EngineHost.s_roots.Add(transform);
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, bool unused)
        {
            m_name = name;
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.m_parent;
                return m_activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// A destroyed object still accepts this call, and Refresh skips its destroyed components,
        /// while Unity throws MissingReferenceException.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
                return;
            m_activeSelf = value;
            EngineHost.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) ? RectTransform.Upgrade(transform) : transform;
            Component c = AddNew(type);
            EngineHost.Refresh(c);
            return c;
        }

        /// <summary>Creates and registers a component without sending it any message.</summary>
        internal Component AddNew(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            EngineHost.s_components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed)
                    return t;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(found, true, false, false);
            return found.ToArray();
        }

        /// <summary>
        /// This object's component or its children's, depth first. The object itself is always
        /// searched, active or not; inactive children are skipped unless includeInactive, as in Unity.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive, true, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive, true, false);
            return found.ToArray();
        }

        /// <summary>This object's component or its nearest parent's; active objects only unless includeInactive.</summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t != null; t = t.m_parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null && (includeInactive || t.gameObject.activeInHierarchy))
                    return found;
            }
            return default(T);
        }

        void Collect<T>(List<T> found, bool includeInactive, bool children, bool first)
        {
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed)
                {
                    found.Add(t);
                    if (first)
                        return;
                }
            }
            if (!children)
                return;
            foreach (Transform child in transform.m_children)
            {
                if (includeInactive || child.gameObject.activeInHierarchy)
                    child.gameObject.Collect(found, includeInactive, true, first);
                if (first && found.Count > 0)
                    return;
            }
        }
    }
}
