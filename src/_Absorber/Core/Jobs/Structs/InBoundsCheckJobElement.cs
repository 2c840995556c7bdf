/*
 * Per-item data: a transform and a flag for whether it lies within the map bounds.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace _Absorber.Core.Jobs.Structs
{
    public struct InBoundsCheckJobElement
    {
        public Transform backing;
        public bool isInMapBounds;
    }
}
