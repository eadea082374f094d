using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stack of screens found by their object names under this object. Showing a screen covers the
/// ones below it (hidden and deactivated) unless it is a popup; Back pops the top and the screen
/// below regains active. Showing a screen already in the stack moves it to the top.
/// </summary>
public class UIScreenManager : MonoBehaviour
{
    public class UIScreen : MonoBehaviour
    {
        public enum TransitionState
        {
            Idle,
            TransitionIn,
            TransitionOut
        }

        /// <summary>
        /// The screen below stays active and running under this one.
        /// </summary>
        public bool isPopup;

        /// <summary>
        /// This object is a template: each Show makes a fresh copy, destroyed when it leaves the stack.
        /// </summary>
        public bool freshOnShow;

        protected TransitionState m_transitionState = TransitionState.Idle;

        /// <summary>
        /// Called after the screen is pushed and activated.
        /// </summary>
        public virtual void Show()
        {
        }

        /// <summary>
        /// Called before the screen is deactivated, when covered or taken off the stack.
        /// </summary>
        public virtual void Hide()
        {
        }

        /// <summary>
        /// Back to the screen below, when this screen is the top one.
        /// </summary>
        public virtual void OnBack()
        {
            if (UIScreenManager.Instance.GetTop() == this)
            {
                UIScreenManager.Instance.Back();
            }
        }

        /// <summary>
        /// Called when the screen above this one leaves the stack.
        /// </summary>
        public virtual void OnRegainActive()
        {
        }

        /// <summary>
        /// Takes this screen out of the stack, wherever it is.
        /// </summary>
        public void RemoveSelf()
        {
            UIScreenManager.Instance.Remove(this);
        }
    }

    public static UIScreenManager Instance { get; private set; }

    public string firstScreen = "MainMenu";

    private Dictionary<string, UIScreen> m_screens = new Dictionary<string, UIScreen>();
    private List<UIScreen> m_stack = new List<UIScreen>();

    void Awake()
    {
        Instance = this;

        UIScreen[] screens = GetComponentsInChildren<UIScreen>(true);
        for (int i = 0; i < screens.Length; i++)
        {
            m_screens[screens[i].name] = screens[i];
            screens[i].gameObject.SetActive(false);
        }
    }

    void Start()
    {
        Show(firstScreen);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    void Update()
    {
        // The device's back key
        if (Input.GetKeyDown(KeyCode.Escape) && m_stack.Count > 0)
        {
            GetTop().OnBack();
        }
    }

    public void Show(string screenName)
    {
        UIScreen template;
        if (!m_screens.TryGetValue(screenName, out template))
        {
            Debug.LogError("No screen named " + screenName);
            return;
        }

        // A screen already in the stack leaves its place and is shown again on top.
        UIScreen screen = FindInStack(screenName);
        if (null != screen)
        {
            m_stack.Remove(screen);
            Close(screen);
        }

        if (!template.isPopup)
        {
            for (int i = m_stack.Count - 1; i >= 0; i--)
            {
                Deactivate(m_stack[i]);
                if (!m_stack[i].isPopup)
                {
                    break;
                }
            }
        }

        screen = template;
        if (template.freshOnShow)
        {
            GameObject go = Instantiate(template.gameObject, template.transform.parent);
            go.name = template.name;
            screen = (UIScreen)go.GetComponent(template.GetType());
        }

        m_stack.Add(screen);
        screen.gameObject.SetActive(true);
        Debug.Log("Screen: " + screenName);
        screen.Show();
    }

    /// <summary>
    /// Pops the top screen; the bottom one stays.
    /// </summary>
    public void Back()
    {
        if (m_stack.Count > 1)
        {
            Remove(GetTop());
        }
    }

    public string GetActiveScreenName()
    {
        return m_stack.Count > 0 ? GetTop().name : string.Empty;
    }

    /// <summary>
    /// The component on the top screen, or on the screens running below it under popups.
    /// </summary>
    public T GetActiveScreenComponent<T>() where T : Component
    {
        return FindComponent<T>(true);
    }

    /// <summary>
    /// The component on the topmost screen of the stack that has one.
    /// </summary>
    public T GetScreenComponent<T>() where T : Component
    {
        return FindComponent<T>(false);
    }

    public bool ScreenExistsInStack(string screenName)
    {
        return null != FindInStack(screenName);
    }

    T FindComponent<T>(bool activeOnly) where T : Component
    {
        for (int i = m_stack.Count - 1; i >= 0; i--)
        {
            T component = m_stack[i].GetComponent<T>();
            if (null != component || (activeOnly && !m_stack[i].isPopup))
            {
                return component;
            }
        }
        return null;
    }

    UIScreen GetTop()
    {
        return m_stack.Count > 0 ? m_stack[m_stack.Count - 1] : null;
    }

    UIScreen FindInStack(string screenName)
    {
        for (int i = 0; i < m_stack.Count; i++)
        {
            if (m_stack[i].name == screenName)
            {
                return m_stack[i];
            }
        }
        return null;
    }

    void Remove(UIScreen screen)
    {
        int index = m_stack.IndexOf(screen);
        if (index < 0)
        {
            return;
        }

        bool wasTop = index == m_stack.Count - 1;
        m_stack.RemoveAt(index);
        Close(screen);

        if (m_stack.Count == 0)
        {
            return;
        }

        // The new top and the screens running under it are active again, lowest first.
        int first = m_stack.Count - 1;
        while (first > 0 && m_stack[first].isPopup)
        {
            first--;
        }
        for (int i = first; i < m_stack.Count; i++)
        {
            m_stack[i].gameObject.SetActive(true);
        }

        if (wasTop)
        {
            Debug.Log("Screen: " + GetTop().name);
            GetTop().OnRegainActive();
        }
    }

    void Deactivate(UIScreen screen)
    {
        if (screen.gameObject.activeSelf)
        {
            screen.Hide();
            screen.gameObject.SetActive(false);
        }
    }

    void Close(UIScreen screen)
    {
        Deactivate(screen);
        if (screen.freshOnShow)
        {
            Destroy(screen.gameObject);
        }
    }
}
