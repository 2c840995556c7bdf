// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ProgressIndicatorState: open/close state of a progress indicator.
namespace Microsoft.MixedReality.Toolkit.UI
{
    public enum ProgressIndicatorState
    {
        Closed,
        Opening,
        Open,
        Closing,
    }
}
