/*
 * Holds a segment between a start and an end point. GetCenter returns its midpoint, so (0,0,0) and
 * (2,4,0) give (1,2,0).
 */
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections
{
    public class IntersectionPoint
    {
        public Vector3 startPoint { get; private set; }
        public Vector3 endPoint { get; private set; }

        public IntersectionPoint(Vector3 startPoint, Vector3 endPoint)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public Vector3 GetCenter()
        {
            return (startPoint + endPoint) / 2f;
        }
    }
}
