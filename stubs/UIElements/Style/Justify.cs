// Stand-in for Unity's UnityEngine.UIElements.Justify (UI Toolkit): main-axis alignment.
namespace UnityEngine.UIElements
{
    public enum Justify
    {
        FlexStart = 0,
        Center = 1,
        FlexEnd = 2,
        SpaceBetween = 3,
        SpaceAround = 4,
        SpaceEvenly = 5
    }
}
