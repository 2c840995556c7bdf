// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (uGUI): event data of the event system.
namespace UnityEngine.EventSystems
{
    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        /// <summary>
        /// With no event system these give null and the setter does nothing, where uGUI throws.
        /// </summary>
        public BaseInputModule currentInputModule => m_EventSystem != null ? m_EventSystem.currentInputModule : null;

        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set => m_EventSystem?.SetSelectedGameObject(value, this);
        }
    }
}
