// Stand-in for Unity's UnityEngine.UIElements.TimerState (UI Toolkit): times passed to a scheduled action.
namespace UnityEngine.UIElements
{
    public struct TimerState
    {
        public long start { get; set; }
        public long now { get; set; }
        public long deltaTime => now - start;
    }
}
