// Stand-in for Unity's UnityEngine.UIElements.IEventHandler (UI Toolkit): something events can be sent to.
namespace UnityEngine.UIElements
{
    public interface IEventHandler
    {
        void SendEvent(EventBase e);
        void HandleEvent(EventBase evt);
        bool HasTrickleDownHandlers();
        bool HasBubbleUpHandlers();
    }
}
