// Stand-in for Unity's UnityEngine.UIElements.Visibility (UI Toolkit): whether an element is shown.
namespace UnityEngine.UIElements
{
    public enum Visibility
    {
        Visible = 0,
        Hidden = 1
    }
}
