/*
 * Per-item data: a transform, its parent, and a flag for whether it lies within the map bounds.
 */
using UnityEngine;

namespace _Absorber.Core.Jobs.Structs
{
    public struct InsideMapCheckJobElement
    {
        public Transform backing;
        public Transform parent;
        public bool isInMapBounds;
    }
}
