// Stand-in for Unity's UnityEngine.EventSystems.BaseInputModule (uGUI): turns input into event-system events.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => EventSystem.current;

        public abstract void Process();

        public virtual bool IsPointerOverGameObject(int pointerId) => false;
    }
}
