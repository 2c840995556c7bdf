// Stand-in for Unity's UnityEngine.EventSystems.ISubmitHandler (uGUI): receives submit (enter) on the selected object.
namespace UnityEngine.EventSystems
{
    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }
}
