/*
 * Pairs a child with a parent for rotation matching, in local or world space, with ZeroedAxis
 * flags.
 */
using _Absorber.Core.Jobs.Utility;

namespace _Absorber.Core.Jobs.Structs
{
    public struct MatchRotationJobElement
    {
        public UnityEngine.Transform child;
        public UnityEngine.Transform parent;

        // Rotation
        public bool isLocal;
        public ZeroedAxis axis;
    }
}
