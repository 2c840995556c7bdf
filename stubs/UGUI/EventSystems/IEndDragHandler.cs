// Stand-in for Unity's UnityEngine.EventSystems.IEndDragHandler (uGUI): receives drag ends.
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
