// Stand-in for Unity's UnityEngine.EventSystems.IPointerExitHandler (uGUI): receives pointer exits.
namespace UnityEngine.EventSystems
{
    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }
}
