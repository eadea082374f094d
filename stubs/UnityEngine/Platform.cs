// Stands in for Unity's engine: device input and platform state, set by the host (the start or a test).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>What EngineHost.Reset calls: device state back to defaults, PlayerPrefs reloaded, no quit listeners.</summary>
    internal static class Peripherals
    {
        internal static void Reset()
        {
            Input.ResetState();
            Screen.ResetState();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SystemInfo.supportsGyroscope = false;
            PlayerPrefs.Reload();
            Application.ClearQuitting();
        }
    }

    public enum KeyCode { Escape = 27 }

    public class Gyroscope
    {
        public bool enabled;
        /// <summary>The device's attitude; the host sets it.</summary>
        public Quaternion attitude = Quaternion.identity;
    }

    public static class Input
    {
        /// <summary>The accelerometer, in g; the host sets it. Default: the device lying flat, face up.</summary>
        public static Vector3 acceleration;
        public static Gyroscope gyro;

        static readonly Dictionary<KeyCode, int> s_keyDownFrames = new Dictionary<KeyCode, int>();

        static Input() { ResetState(); }

        /// <summary>Presses the key: GetKeyDown is true during the next frame only.</summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            s_keyDownFrames[key] = Time.frameCount + 1;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return s_keyDownFrames.TryGetValue(key, out frame) && frame == Time.frameCount;
        }

        /// <summary>A named axis (e.g. "Mouse ScrollWheel"): the device has no mouse or stick, so 0.</summary>
        public static float GetAxis(string axisName) { return 0f; }

        internal static void ResetState()
        {
            acceleration = new Vector3(0f, 0f, -1f);
            gyro = new Gyroscope();
            s_keyDownFrames.Clear();
        }
    }

    public static class SystemInfo
    {
        /// <summary>Whether the device has a gyroscope; the host sets it.</summary>
        public static bool supportsGyroscope;
    }

    public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static ScreenOrientation orientation;
        public static bool autorotateToLandscapeLeft;
        public static bool autorotateToLandscapeRight;
        public static int sleepTimeout;

        static Screen() { ResetState(); }

        internal static void ResetState()
        {
            orientation = ScreenOrientation.LandscapeLeft;
            autorotateToLandscapeLeft = true;
            autorotateToLandscapeRight = true;
            sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    public enum NetworkReachability
    {
        NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        /// <summary>The network state; the host sets it.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        public static void OpenURL(string url) { EngineHost.output("OpenURL: " + url); }
        /// <summary>Raised when the player quits, once the scene has ended; the host ends then.</summary>
        public static event Action quitting;

        internal static void ClearQuitting() { quitting = null; }

        internal static void RaiseQuitting() { quitting?.Invoke(); }

        /// <summary>As in Unity, the quit comes at the end of the frame: the scene ends, then quitting is raised.</summary>
        public static void Quit()
        {
            EngineHost.output("Quit");
            EngineHost.s_quitPending = true;
        }
    }

    public static class Handheld
    {
        public static void Vibrate() { EngineHost.output("Vibrate"); }
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }
}
