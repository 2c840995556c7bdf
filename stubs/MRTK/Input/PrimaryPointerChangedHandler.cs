// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.PrimaryPointerChangedHandler: callback when the primary pointer changes.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public delegate void PrimaryPointerChangedHandler(IMixedRealityPointer oldPointer, IMixedRealityPointer newPointer);
}
