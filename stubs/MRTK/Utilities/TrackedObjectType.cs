// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.TrackedObjectType: what a solver follows.
namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public enum TrackedObjectType
    {
        Head = 0,
        ControllerRay = 4,
        HandJoint = 5,
        CustomOverride = 6,
    }
}
