// Stand-in for Unity's UnityEngine.UIElements.AttachToPanelEvent (UI Toolkit): sent to an element and its children when they join a panel.
namespace UnityEngine.UIElements
{
    public class AttachToPanelEvent : PanelChangedEventBase<AttachToPanelEvent>
    {
    }
}
