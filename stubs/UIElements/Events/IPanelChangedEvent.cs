// Stand-in for Unity's UnityEngine.UIElements.IPanelChangedEvent (UI Toolkit): marker of attach/detach events.
namespace UnityEngine.UIElements
{
    public interface IPanelChangedEvent
    {
    }
}
