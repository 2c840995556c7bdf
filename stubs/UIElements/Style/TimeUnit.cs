// Stand-in for Unity's UnityEngine.UIElements.TimeUnit (UI Toolkit): unit of a transition time.
namespace UnityEngine.UIElements
{
    public enum TimeUnit
    {
        Second,
        Millisecond
    }
}
