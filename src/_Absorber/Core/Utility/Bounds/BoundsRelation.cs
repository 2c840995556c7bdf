/*
 * Classifies a transform's position against a collider: inside its bounds, or otherwise above or
 * below geometry on the MapBounds layer, found by casting unbounded rays from the position.
 */
using UnityEngine;

namespace _Absorber.Core.Utility.Bounds
{
    public static class BoundsRelation
    {
        public enum RelationToBounds
        {
            Inside,
            Above,
            Below,
            Other
        }

        public static RelationToBounds LocationToBounds(Collider collider, Transform transform)
        {
            if (collider.bounds.Contains(transform.position))
            {
                return RelationToBounds.Inside;
            }

            // The downward ray is tried first, so a point with MapBounds geometry both beneath and
            // over it reports Above.
            if (Physics.Raycast(transform.position, Vector3.down,
                    float.PositiveInfinity, LayerMask.GetMask("MapBounds")))
            {
                return RelationToBounds.Above;
            }

            return Physics.Raycast(transform.position, Vector3.up,
                float.PositiveInfinity, LayerMask.GetMask("MapBounds"))
                ? RelationToBounds.Below
                : RelationToBounds.Other; //Other, this is a passthrough point
        }
    }
}
