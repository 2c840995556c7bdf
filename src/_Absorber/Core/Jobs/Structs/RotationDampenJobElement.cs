/*
 * Per-item data: a transform, a target rotation as a mathematics quaternion, a damping flag and a
 * smooth time.
 */
using Unity.Mathematics;
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct RotationDampenJobElement
    {
        public Transform backing;
        public quaternion targetRotation;

        public bool doDampen;
        public float smoothTime;
    }
}
