// Stand-in for Unity's UnityEngine.UIElements.TimeUnit (UI Toolkit): unit of a TimeValue.
namespace UnityEngine.UIElements
{
    public enum TimeUnit
    {
        Second = 0,
        Millisecond = 1
    }
}
