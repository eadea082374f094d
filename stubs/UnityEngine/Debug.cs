// Stands in for Unity's engine: Debug, whose lines go to EngineHost.output.
using System;

namespace UnityEngine
{
    public class Debug
    {
        public static void Log(object message) { EngineHost.output?.Invoke(Convert.ToString(message)); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception exception) { Log("Exception: " + exception); }

        /// <summary>Nothing is drawn: the stand-in renders nothing.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
