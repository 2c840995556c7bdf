// Stand-in for Unity's UnityEngine.EventSystems.IScrollHandler (uGUI): receives scroll wheel events.
namespace UnityEngine.EventSystems
{
    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
