/*
 * Per-item data for moving one transform toward another plus an offset, with optional lerp
 * smoothing.
 */
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct SmoothDampenJobElement
    {
        public Transform mover;
        public Transform setter;
        public Vector3 offset;
        
        // Position
        public bool smoothing;
        public float lerpFactor;
    }
}
