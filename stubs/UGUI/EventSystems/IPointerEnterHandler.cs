// Stand-in for Unity's UnityEngine.EventSystems.IPointerEnterHandler (uGUI): receives pointer enters.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
