/*
 * Per-item data: a transform and an offset vector.
 */
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct ScaleToRealWorldJobElement
    {
        public Vector3 offset;
        public Transform t;
    }
}
