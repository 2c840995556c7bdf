// Stand-in for Unity's UnityEngine.EventSystems.AbstractEventData (uGUI): event data that can be marked used.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual void Reset() => m_Used = false;

        public virtual void Use() => m_Used = true;

        public virtual bool used => m_Used;
    }
}
