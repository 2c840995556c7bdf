// Stand-in for Unity's UnityEngine.EventSystems.IBeginDragHandler (uGUI): receives drag starts.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
