// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.TrackingState: whether a source is tracked.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public enum TrackingState
    {
        NotApplicable = 0,
        NotTracked,
        Tracked,
    }
}
