// Stands in for Unity's engine: Time, simulated; EngineHost.Step advances it a fixed step a frame.
namespace UnityEngine
{
    public class Time
    {
        public static float time { get { return (float)EngineHost.s_time; } }
        public static float deltaTime { get; internal set; }
        /// <summary>The same as time: the stand-in has no time scale.</summary>
        public static float unscaledTime { get { return time; } }
        public static int frameCount { get; internal set; }
    }
}
