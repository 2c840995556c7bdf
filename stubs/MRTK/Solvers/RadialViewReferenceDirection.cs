// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Solvers.RadialViewReferenceDirection: the direction a RadialView keeps to.
namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    public enum RadialViewReferenceDirection
    {
        ObjectOriented,
        FacingWorldUp,
        GravityAligned,
    }
}
