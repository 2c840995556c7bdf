// Stand-in for Unity's UnityEngine.UIElements.MeasureMode (UI Toolkit): how a size is constrained when text is measured.
namespace UnityEngine.UIElements
{
    public enum MeasureMode
    {
        Undefined = 0,
        Exactly = 1,
        AtMost = 2
    }
}
