// Stand-in for Unity's UnityEngine.UIElements.SelectionType (UI Toolkit): how many items a collection view can select.
namespace UnityEngine.UIElements
{
    public enum SelectionType
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }
}
