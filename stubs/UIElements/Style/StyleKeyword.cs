// Stand-in for Unity's UnityEngine.UIElements.StyleKeyword (UI Toolkit): keywords a style value can hold instead of a value.
namespace UnityEngine.UIElements
{
    public enum StyleKeyword
    {
        Undefined = 0,
        Null = 1,
        Auto = 2,
        None = 3,
        Initial = 4
    }
}
