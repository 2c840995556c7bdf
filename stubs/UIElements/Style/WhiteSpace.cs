// Stand-in for Unity's UnityEngine.UIElements.WhiteSpace (UI Toolkit): text wrapping of an element.
namespace UnityEngine.UIElements
{
    public enum WhiteSpace
    {
        Normal = 0,
        NoWrap = 1,
        Pre = 2,
        PreWrap = 3
    }
}
