// Stand-in for Unity's UnityEngine.EventSystems.IPointerUpHandler (uGUI): receives pointer releases.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
