// Stand-in for Unity's UnityEngine.EventSystems.IDragHandler (uGUI): receives drags.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
