/*
 * Blittable per-item scale range, curve index and factor; the attribute asks Unity's tooling to
 * generate Burst compatibility tests for it.
 */
using Unity.Collections;

namespace _Absorber.Core.Jobs.Structs
{
    [GenerateTestsForBurstCompatibility]
    public struct EvaluateCurveToZoomJobElement
    {
        public float maxScale;
        public float minScale;
        public int curveIndex;
        public float scaleFactor;
    }
}
