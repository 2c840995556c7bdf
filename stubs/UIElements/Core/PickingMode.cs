// Stand-in for Unity's UnityEngine.UIElements.PickingMode (UI Toolkit): whether an element can be the target of pointer events.
namespace UnityEngine.UIElements
{
    public enum PickingMode
    {
        Position = 0,
        Ignore = 1
    }
}
