// Stand-in for Unity's UnityEngine.EventSystems.ICancelHandler (uGUI): receives cancel (escape) on the selected object.
namespace UnityEngine.EventSystems
{
    public interface ICancelHandler : IEventSystemHandler
    {
        void OnCancel(BaseEventData eventData);
    }
}
