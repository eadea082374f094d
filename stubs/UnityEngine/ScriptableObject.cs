// Stands in for Unity's engine: ScriptableObject, a data object outside any GameObject.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>Runs the object's OnEnable, if it has one, as Unity does on creation.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineHost.Call(so, "OnEnable");
            return so;
        }
    }
}
