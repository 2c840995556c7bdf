// Stand-in for Unity's UnityEngine.UIElements.Overflow (UI Toolkit): how content outside an element is treated.
namespace UnityEngine.UIElements
{
    public enum Overflow
    {
        Visible = 0,
        Hidden = 1
    }
}
