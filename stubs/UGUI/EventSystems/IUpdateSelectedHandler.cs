// Stand-in for Unity's UnityEngine.EventSystems.IUpdateSelectedHandler (uGUI): called each frame on the selected object.
namespace UnityEngine.EventSystems
{
    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }
}
