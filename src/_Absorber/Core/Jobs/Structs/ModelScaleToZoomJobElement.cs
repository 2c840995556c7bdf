/*
 * Per-item data: a target transform with minimum and maximum scale and a curve index.
 */
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct ModelScaleToZoomJobElement
    {
        public Transform Target;
        
        public float MaxScale;
        public float MinScale;
        public int CurveIndex;
    }
}
