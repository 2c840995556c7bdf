// Stand-in for Unity's UnityEngine.UIElements.PropagationPhase and TrickleDown (UI Toolkit): event routing phases.
namespace UnityEngine.UIElements
{
    public enum PropagationPhase
    {
        None = 0,
        TrickleDown = 1,
        AtTarget = 2,
        DefaultAction = 3,
        BubbleUp = 4,
        DefaultActionAtTarget = 5
    }

    public enum TrickleDown
    {
        NoTrickleDown = 0,
        TrickleDown = 1
    }
}
