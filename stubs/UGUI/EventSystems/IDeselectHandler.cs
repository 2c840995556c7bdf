// Stand-in for Unity's UnityEngine.EventSystems.IDeselectHandler (uGUI): told when its object stops being selected.
namespace UnityEngine.EventSystems
{
    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }
}
