// Stand-in for Unity's UnityEngine.EventSystems.IPointerClickHandler (uGUI): receives pointer clicks.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
