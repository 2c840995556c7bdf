// Stand-in for Unity's UnityEngine.UIElements.DisplayStyle (UI Toolkit): whether an element takes part in layout.
namespace UnityEngine.UIElements
{
    public enum DisplayStyle
    {
        Flex = 0,
        None = 1
    }
}
