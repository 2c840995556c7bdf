/*
 * Pivot axis choices for billboards; XY comes first, so an unset value means XY.
 */
namespace _Absorber.Core.Jobs.Utility
{
    public enum PivotAxis
    {
        XY,
        Y,
        X,
        Z,
        XZ,
        YZ,
        Free,
        None,
        XR,
        YR,
        RotationZ
    }
}
