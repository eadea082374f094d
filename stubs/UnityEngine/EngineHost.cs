// Stands in for Unity's engine: the player loop, stepped one frame at a time by its host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host (the start, the tests) builds scenes between BeginScene and EndScene, then calls
    /// Step. Messages (Awake, OnEnable, Start, Update...) are found by name on any instance method,
    /// and an exception in one is logged and the loop goes on, as in Unity.
    /// </summary>
    public static class EngineHost
    {
        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double time;
        }

        public static float frameStep = 1f / 30f;
        public static Action<string> sceneLoader;
        public static Action<string> output = Console.WriteLine;
        public static bool isLoadingScene { get; private set; }

        internal static readonly List<Transform> s_roots = new List<Transform>();
        internal static readonly List<Component> s_components = new List<Component>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> s_destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static double s_time;
        internal static string s_pendingScene;
        internal static bool s_quitPending;
        static bool s_deferAwake;

        /// <summary>Destroys every object and starts time, coroutines, invokes, PlayerPrefs and Input afresh.</summary>
        public static void Reset()
        {
            s_pendingScene = null;
            s_quitPending = false;
            s_deferAwake = false;
            isLoadingScene = false;
            foreach (Transform root in s_roots.ToArray())
                DestroyNow(root.gameObject);
            s_roots.Clear();
            s_components.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            AudioSource.s_started.Clear();
            s_time = 0;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
            SceneManager.s_activeScene = "";
            SceneManager.ClearLoaded();
            Peripherals.Reset();
        }

        /// <summary>Until EndScene, Awake and OnEnable wait, so the builder can set fields first.</summary>
        public static void BeginScene(string name)
        {
            isLoadingScene = true;
            s_deferAwake = true;
            SceneManager.s_activeScene = name;
        }

        /// <summary>Awake and OnEnable for each active component in creation order, then sceneLoaded.</summary>
        public static void EndScene()
        {
            s_deferAwake = false;
            foreach (Component c in s_components.ToArray())
                Refresh(c);
            isLoadingScene = false;
            SceneManager.RaiseLoaded();
        }

        /// <summary>
        /// One frame: Start, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines, the
        /// sounds started printed, then Destroy and a pending Quit or LoadScene are carried out.
        /// </summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = frameStep;
            s_time += frameStep;
            Component[] all = s_components.ToArray();
            foreach (Component c in all)
            {
                if (c.m_enabledState && !c.m_started)
                {
                    c.m_started = true;
                    Call(c, "Start");
                }
            }
            foreach (Component c in all)
            {
                if (c.m_enabledState && c.m_started)
                    Call(c, "Update");
            }
            Resume(false);
            RunInvokes();
            foreach (Component c in s_components.ToArray())
            {
                if (c.m_enabledState && c.m_started)
                    Call(c, "LateUpdate");
            }
            Resume(true);
            AudioSource.PrintStarted();
            foreach (KeyValuePair<Object, double> pair in s_destroyQueue.ToArray())
            {
                if (pair.Value <= s_time + 1e-6)
                {
                    s_destroyQueue.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
            s_components.RemoveAll(c => c.m_destroyed);
            if (s_quitPending)
                Quit();
            else if (s_pendingScene != null)
                LoadPendingScene();
        }

        /// <summary>Steps frames until seconds of game time have passed.</summary>
        public static void Run(float seconds)
        {
            double end = s_time + seconds - 1e-6;
            while (s_time < end)
                Step();
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.Ready(endOfFrame))
                    c.Advance();
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in s_invokes.ToArray())
            {
                if (i.time > s_time + 1e-6 || !s_invokes.Remove(i) || i.owner == null)
                    continue;
                if (FindMethod(i.owner.GetType(), i.method) == null)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else
                    Call(i.owner, i.method);
            }
        }

        static void LoadPendingScene()
        {
            string name = s_pendingScene;
            s_pendingScene = null;
            foreach (Transform root in s_roots.ToArray())
            {
                if (!root.gameObject.m_dontDestroy)
                    DestroyNow(root.gameObject);
            }
            s_components.RemoveAll(c => c.m_destroyed);
            SceneManager.s_activeScene = name;
            sceneLoader?.Invoke(name);
        }

        /// <summary>
        /// The quit asked for this frame, as Unity ends its scene: OnApplicationQuit, then OnDisable
        /// over every object, then OnDestroy; then Application.quitting is raised.
        /// </summary>
        static void Quit()
        {
            s_quitPending = false;
            foreach (Component c in s_components.ToArray())
            {
                if (c.m_awoken && !c.m_destroyed)
                    Call(c, "OnApplicationQuit");
            }
            Transform[] roots = s_roots.ToArray();
            foreach (Transform root in roots)
                ForTree(root.gameObject, Disable);
            foreach (Transform root in roots)
                DestroyNow(root.gameObject);
            s_components.RemoveAll(c => c.m_destroyed);
            Application.RaiseQuitting();
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj != null)
                s_destroyQueue.Add(new KeyValuePair<Object, double>(obj, s_time + delay));
        }

        /// <summary>OnDisable then OnDestroy (for awoken components) over the object, its children too.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                ForTree(go, Disable);
                ForTree(go, Kill, g => g.m_destroyed = true);
                go.transform.siblings.Remove(go.transform);
                go.transform.m_parent = null;
            }
            else if (obj is Transform)
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
            else if (obj is Component c)
            {
                Kill(c);
                c.m_gameObject.m_components.Remove(c);
            }
            else
                obj.m_destroyed = true;
        }

        /// <summary>Each component of the object, then of its children depth first; after(go) once go's subtree is done.</summary>
        static void ForTree(GameObject go, Action<Component> each, Action<GameObject> after = null)
        {
            foreach (Component c in go.m_components.ToArray())
                each(c);
            foreach (Transform child in go.transform.m_children.ToArray())
                ForTree(child.gameObject, each, after);
            after?.Invoke(go);
        }

        static void Disable(Component c)
        {
            if (c is MonoBehaviour)
                s_coroutines.ForEach(r => r.m_done |= ReferenceEquals(r.m_owner, c));
            if (!c.m_enabledState)
                return;
            c.m_enabledState = false;
            Call(c, "OnDisable");
        }

        static void Kill(Component c)
        {
            if (c.m_destroyed)
                return;
            Disable(c);
            if (c.m_awoken)
            {
                c.m_awoken = false;
                Call(c, "OnDestroy");
            }
            c.m_destroyed = true;
            s_invokes.RemoveAll(i => ReferenceEquals(i.owner, c));
        }

        internal static void RefreshTree(GameObject go)
        {
            if (!s_deferAwake)
                ForTree(go, Refresh);
        }

        /// <summary>
        /// Brings a component's messages in line with its state: Awake once its object is active in
        /// the hierarchy, OnEnable/OnDisable as it becomes active and enabled or stops being so.
        /// Deactivation stops its coroutines.
        /// </summary>
        internal static void Refresh(Component c)
        {
            if (s_deferAwake || c.m_destroyed)
                return;
            if (!c.m_gameObject.activeInHierarchy)
            {
                Disable(c);
                return;
            }
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Call(c, "Awake");
                if (c.m_destroyed || !c.m_gameObject.activeInHierarchy)
                    return;
            }
            bool enabled = !(c is Behaviour b) || b.m_enabled;
            if (enabled == c.m_enabledState)
                return;
            c.m_enabledState = enabled;
            Call(c, enabled ? "OnEnable" : "OnDisable");
        }

        /// <summary>An instance method of that name without parameters (or with one), on the type or a base.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == 0))
                        found = m;
                }
            }
            s_methods[(type, name)] = found;
            return found;
        }

        /// <summary>Sends a message; an IEnumerator it returns (as Start may) runs as a coroutine.</summary>
        internal static void Call(Object target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message);
            if (m == null || m.GetParameters().Length != 0)
                return;
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
