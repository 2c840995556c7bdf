// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.AxisType: the data kind of an input action.
namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public enum AxisType
    {
        None = 0,
        Raw,
        Digital,
        SingleAxis,
        DualAxis,
        ThreeDofPosition,
        ThreeDofRotation,
        SixDof,
    }
}
