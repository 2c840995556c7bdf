// Stand-in for Unity's UnityEngine.UIElements.NavigationSubmitEvent (UI Toolkit): a submit (enter/gamepad) on the focused element.
namespace UnityEngine.UIElements
{
    public class NavigationSubmitEvent : EventBase<NavigationSubmitEvent>
    {
    }
}
