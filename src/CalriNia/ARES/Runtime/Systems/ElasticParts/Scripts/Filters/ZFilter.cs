/*
 * Merges intersection segments by z alone, in two passes. The first drops a segment when one kept
 * before it has start z and end z both within Threshold, whatever their x and y; input order
 * decides the survivor. The second averages each kept segment's start with kept starts of close z,
 * and its end likewise, returning one entry per kept segment in order.
 */
using System.Collections.Generic;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Filters
{
    public class ZFilter : IntersectionFilter
    {
        public ZFilter(float threshold) : base(threshold) { }

        public override List<IntersectionPoint> Filter(List<IntersectionPoint> intersectionPoints)
        {
            var filteredPoints = new List<IntersectionPoint>();

            foreach (var point in intersectionPoints)
            {
                bool isCloseToExisting = false;

                foreach (var filteredPoint in filteredPoints)
                {
                    // Only z counts: segments starting at (0,0,1) and (7,3,1) with equal end
                    // depths count as close for any Threshold of zero or more.
                    if (Mathf.Abs(filteredPoint.startPoint.z - point.startPoint.z) <= Threshold &&
                        Mathf.Abs(filteredPoint.endPoint.z - point.endPoint.z) <= Threshold)
                    {
                        isCloseToExisting = true;
                    }

                    if (isCloseToExisting)
                    {
                        break;
                    }
                }

                if (!isCloseToExisting)
                {
                    filteredPoints.Add(point);
                }
            }

            var averagedPoints = new List<IntersectionPoint>(filteredPoints.Count);

            foreach (var point in filteredPoints)
            {
                int startCount = 1;
                int endCount = 1;
                Vector3 averageStart = point.startPoint;
                Vector3 averageEnd = point.endPoint;

                foreach (var otherPoint in filteredPoints)
                {
                    // Full vectors are summed, so x and y of far-apart segments with close z are
                    // mixed in; the loop includes point itself, leaving an isolated point
                    // unchanged.
                    if (Mathf.Abs(otherPoint.startPoint.z - point.startPoint.z) <= Threshold)
                    {
                        averageStart += otherPoint.startPoint;
                        startCount++;
                    }

                    if (Mathf.Abs(otherPoint.endPoint.z - point.endPoint.z) <= Threshold)
                    {
                        averageEnd += otherPoint.endPoint;
                        endCount++;
                    }
                }

                averageStart /= startCount;
                averageEnd /= endCount;

                var averagedPoint = new IntersectionPoint(averageStart, averageEnd);
                averagedPoints.Add(averagedPoint);
            }

            return averagedPoints;
        }
    }
}
