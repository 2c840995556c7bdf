// Stand-in for Unity's UnityEngine.EventSystems.IPointerDownHandler (uGUI): receives pointer presses.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
