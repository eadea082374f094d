// Stands in for Unity's engine: SceneManager; the host builds scenes (EngineHost.sceneLoader).
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string s_activeScene = "";

        /// <summary>Raised by EngineHost.EndScene once the scene's objects have had Awake and OnEnable.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene { name = s_activeScene }; }

        /// <summary>Carried out at the end of the current frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) { EngineHost.s_pendingScene = sceneName; }

        internal static void RaiseLoaded() { sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single); }
        internal static void ClearLoaded() { sceneLoaded = null; }
    }
}
