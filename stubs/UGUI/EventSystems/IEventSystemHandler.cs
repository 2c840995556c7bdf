// Stand-in for Unity's UnityEngine.EventSystems.IEventSystemHandler (uGUI): marker of components that receive event-system events.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
