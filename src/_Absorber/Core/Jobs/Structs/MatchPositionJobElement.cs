/*
 * Per-item data for moving one transform to another's position plus an offset, with optional lerp
 * smoothing and a local-offset flag.
 */
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct MatchPositionJobElement
    {
        public Transform mover;
        public Transform setter;
        public Vector3 offset;

        // Position
        public bool smoothing;
        public float lerpFactor;
        public bool localOffset;
    }
}
