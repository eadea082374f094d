// Stands in for Unity's engine: Time, simulated; EngineHost.Step advances it a fixed step a frame.
namespace UnityEngine
{
    public class Time
    {
        public static float time { get { return (float)EngineHost.s_time; } }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
