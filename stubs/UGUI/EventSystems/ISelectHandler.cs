// Stand-in for Unity's UnityEngine.EventSystems.ISelectHandler (uGUI): told when its object becomes selected.
namespace UnityEngine.EventSystems
{
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}
