/*
 * Pairs a position with a rotation; a default instance has an all-zero, non-identity rotation.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public struct BufferedPositionAndRotation
    {
        public Vector3 Position;
        public Quaternion Rotation;
    }
}
