// Stand-in for Unity's UnityEngine.UIElements.TextOverflow (UI Toolkit): how clipped text is shown.
namespace UnityEngine.UIElements
{
    public enum TextOverflow
    {
        Clip = 0,
        Ellipsis = 1
    }
}
