// Stand-in for Unity's UnityEngine.UIElements.Wrap (UI Toolkit): wrapping of flex items.
namespace UnityEngine.UIElements
{
    public enum Wrap
    {
        NoWrap = 0,
        Wrap = 1,
        WrapReverse = 2
    }
}
