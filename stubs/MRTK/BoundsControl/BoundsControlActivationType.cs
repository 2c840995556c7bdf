// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes.BoundsControlActivationType: when a BoundsControl shows its handles.
namespace Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes
{
    public enum BoundsControlActivationType
    {
        ActivateOnStart = 0,
        ActivateByProximity,
        ActivateByPointer,
        ActivateByProximityAndPointer,
        ActivateManually,
    }
}
