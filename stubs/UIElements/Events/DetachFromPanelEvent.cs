// Stand-in for Unity's UnityEngine.UIElements.DetachFromPanelEvent (UI Toolkit): sent to an element and its children when they leave a panel.
namespace UnityEngine.UIElements
{
    public class DetachFromPanelEvent : PanelChangedEventBase<DetachFromPanelEvent>
    {
    }
}
