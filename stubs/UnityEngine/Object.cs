// Stands in for Unity's engine: Object, the base of everything the engine owns (clone, destroy, find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name;
        internal bool m_destroyed;

        /// <summary>A component's name is its GameObject's name, as in Unity.</summary>
        public string name
        {
            get { return this is Component c ? c.gameObject.m_name : m_name; }
            set { if (this is Component c) c.gameObject.m_name = value; else m_name = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

        /// <summary>Removed at the end of the frame (or t seconds later); DestroyImmediate removes it now.</summary>
        public static void Destroy(Object obj, float t = 0f) { EngineHost.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Components of active GameObjects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Component c in EngineHost.s_components)
            {
                if (c is T t && !c.m_destroyed && c.gameObject.activeInHierarchy)
                    found.Add(t);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Clones a GameObject hierarchy (for a component, its GameObject's) or a plain object. Field
        /// values are copied; references into the source hierarchy point to the clone's counterparts.
        /// </summary>
        static Object Clone(Object original, Transform parent)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                map[original] = copy;
                CopyFields(original, copy, original.GetType(), map);
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            GameObject root = CloneShell(source, null, map);
            root.m_name = source.m_name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Transform st)
                    ((Transform)pair.Value).CopyFrom(st);
                else if (pair.Key is Component sc)
                    CopyFields(sc, pair.Value, sc.GetType(), map);
            }
            EngineHost.s_roots.Add(root.transform);
            if (parent != null)
                root.transform.SetParent(parent, false);
            EngineHost.RefreshTree(root);
            return (Object)map[original];
        }

        static GameObject CloneShell(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.m_name, false);
            go.m_activeSelf = source.m_activeSelf;
            map[source] = go;
            foreach (Component c in source.m_components)
            {
                Component copy = go.AddNew(c.GetType());
                if (c is Behaviour b)
                    ((Behaviour)copy).m_enabled = b.m_enabled;
                map[c] = copy;
            }
            go.transform.m_parent = parent;
            parent?.m_children.Add(go.transform);
            foreach (Transform child in source.transform.m_children)
                CloneShell(child.gameObject, go.transform, map);
            return go;
        }

        static readonly HashSet<Type> s_engineBases = new HashSet<Type>
        {
            typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject)
        };

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && !s_engineBases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (Copy(f.GetValue(from), map, out object value))
                        f.SetValue(to, value);
                }
            }
        }

        /// <summary>
        /// Copies one value for a clone. False when the field keeps the clone's own value (types Unity
        /// does not serialize, such as dictionaries or coroutine handles).
        /// </summary>
        static bool Copy(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            if (v == null || v is string || v is Type || v.GetType().IsPrimitive || v.GetType().IsEnum)
                return true;
            if (map.TryGetValue(v, out object mapped))
            {
                result = mapped;
                return true;
            }
            Type type = v.GetType();
            if (v is Object)
                return true;
            if (v is Delegate d)
            {
                Delegate combined = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    object target = part.Target != null && map.TryGetValue(part.Target, out object t) ? t : part.Target;
                    combined = Delegate.Combine(combined, target == part.Target ? part : Delegate.CreateDelegate(type, target, part.Method));
                }
                result = combined;
                return true;
            }
            if (v is Array a)
            {
                Array copy = (Array)a.Clone();
                map[v] = copy;
                for (int i = 0; i < a.Length; i++)
                {
                    if (Copy(a.GetValue(i), map, out object e))
                        copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[v] = list;
                foreach (object item in (IList)v)
                    list.Add(Copy(item, map, out object e) ? e : item);
                result = list;
                return true;
            }
            if (type.IsValueType || (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System")))
            {
                object copy = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
                    ? RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type, true);
                if (!type.IsValueType)
                    map[v] = copy;
                CopyFields(v, copy, type, map);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
