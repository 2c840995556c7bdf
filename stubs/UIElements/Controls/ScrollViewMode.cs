// Stand-in for Unity's UnityEngine.UIElements.ScrollViewMode (UI Toolkit): scroll directions of a ScrollView.
namespace UnityEngine.UIElements
{
    public enum ScrollViewMode
    {
        Vertical = 0,
        Horizontal = 1,
        VerticalAndHorizontal = 2
    }
}
