// Stand-in for Unity's UnityEngine.EventSystems.IInitializePotentialDragHandler (uGUI): receives the start of a possible drag.
namespace UnityEngine.EventSystems
{
    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }
}
