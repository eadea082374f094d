// Stands in for Unity's engine: the event system types the scripts use (UnityEngine.EventSystems).
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The enabled EventSystem, if the scene has one.</summary>
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        void OnEnable() { current = this; }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class BaseEventData
    {
        readonly EventSystem m_eventSystem;
        GameObject m_selectedObject;

        public BaseEventData(EventSystem eventSystem) { m_eventSystem = eventSystem; }

        public GameObject selectedObject
        {
            get { return m_selectedObject; }
            set
            {
                m_selectedObject = value;
                if (m_eventSystem != null)
                {
                    m_eventSystem.SetSelectedGameObject(value);
                }
            }
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }
    }
}
