/*
 * Per-item data for a line between two transforms, with owner and target transforms, a width and a
 * scale flag.
 */
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct PointToPointLineJobElement
    {
        public Transform ownerTransform;
        public Transform p1;
        public Transform p2;
        public Transform target;

        public bool useScale;
        public float lineWidth;
    }
}
