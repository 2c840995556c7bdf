/*
 * Per-item data that holds only a target transform.
 */
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct SurfaceFollowJobElement
    {
        public Transform target;
    }
}
