// Stand-in for Unity's UnityEngine.EventSystems.IDropHandler (uGUI): receives drops.
namespace UnityEngine.EventSystems
{
    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
