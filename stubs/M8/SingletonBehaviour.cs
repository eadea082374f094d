// Replaces the M8 framework: SingletonBehaviour<T>, the base of the game's scene singletons.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace M8
{
    /// <summary>
    /// One live component of type T: instance is set when it wakes and null while there is none.
    /// OnPostInstanceInit runs once every object of the scene being loaded has woken.
    /// </summary>
    public abstract class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        private bool m_waitingForScene;

        public static T instance
        {
            get
            {
                // A subclass with an Awake of its own hides this one, so once the scene has woken
                // it is looked up instead.
                if (s_instance == null && !EngineHost.isLoadingScene)
                {
                    s_instance = FindObjectOfType<T>();
                }
                return s_instance;
            }
        }

        protected virtual void OnInstanceInit()
        {
        }

        protected virtual void OnPostInstanceInit()
        {
        }

        protected virtual void OnInstanceDeinit()
        {
        }

        protected virtual void Awake()
        {
            s_instance = this as T;
            OnInstanceInit();
            if (EngineHost.isLoadingScene)
            {
                m_waitingForScene = true;
                SceneManager.sceneLoaded += OnSceneLoaded;
            }
            else
            {
                OnPostInstanceInit();
            }
        }

        protected virtual void OnDestroy()
        {
            StopWaitingForScene();
            if (ReferenceEquals(s_instance, this))
            {
                OnInstanceDeinit();
                s_instance = null;
            }
        }

        private void OnSceneLoaded(Scene p_scene, LoadSceneMode p_mode)
        {
            StopWaitingForScene();
            OnPostInstanceInit();
        }

        private void StopWaitingForScene()
        {
            if (m_waitingForScene)
            {
                m_waitingForScene = false;
                SceneManager.sceneLoaded -= OnSceneLoaded;
            }
        }
    }
}
