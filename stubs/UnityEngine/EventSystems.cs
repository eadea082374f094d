// Stands in for Unity's engine: the event system types the scripts use (UnityEngine.EventSystems).
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        /// <summary>The scene's EventSystem; the scenes here have none.</summary>
        public static EventSystem current { get { return null; } }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }

        public GameObject selectedObject;
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }
    }
}
