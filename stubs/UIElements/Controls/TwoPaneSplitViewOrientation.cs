// Stand-in for Unity's UnityEngine.UIElements.TwoPaneSplitViewOrientation (UI Toolkit): orientation of a two-pane split view.
namespace UnityEngine.UIElements
{
    public enum TwoPaneSplitViewOrientation
    {
        Horizontal = 0,
        Vertical = 1
    }
}
