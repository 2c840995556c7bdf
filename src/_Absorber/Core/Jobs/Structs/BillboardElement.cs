/*
 * Per-item data: a target transform, the axis it pivots about, and a flag about intercept renders.
 */
using _Absorber.Core.Jobs.Utility;

namespace _Absorber.Core.Jobs.Structs
{
    public struct BillboardElement
    {
        public UnityEngine.Transform Target;
        public PivotAxis Axis;
        public bool IgnoreInterceptRenders;
    }
}
