/*
 * Merges near-duplicate intersection segments in two passes. The first keeps a segment only if no
 * segment kept before it has both start and end within Threshold on every axis, so input order
 * decides which of a cluster survives. The second replaces each kept segment by averaging its
 * start with the starts of kept segments close on all axes, and its end likewise. One entry per
 * kept segment comes back, in input order; empty input gives an empty list.
 */
using System.Collections.Generic;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Filters
{
    public class XYFilter : IntersectionFilter
    {
        public XYFilter(float threshold) : base(threshold) { }

        public override List<IntersectionPoint> Filter(List<IntersectionPoint> intersectionPoints)
        {
            var filteredPoints = new List<IntersectionPoint>();

            foreach (var point in intersectionPoints)
            {
                bool isCloseToExisting = false;

                foreach (var filteredPoint in filteredPoints)
                {
                    // Per-axis, inclusive test: a box of half-width Threshold, not a sphere.
                    // Closeness is not chained: if B is dropped for being near A, a C near B but
                    // not near A is still kept. With a negative Threshold no test passes and every
                    // point is returned unchanged.
                    if (Mathf.Abs(filteredPoint.startPoint.x - point.startPoint.x) <= Threshold &&
                        Mathf.Abs(filteredPoint.startPoint.y - point.startPoint.y) <= Threshold &&
                        Mathf.Abs(filteredPoint.startPoint.z - point.startPoint.z) <= Threshold &&
                        Mathf.Abs(filteredPoint.endPoint.x - point.endPoint.x) <= Threshold &&
                        Mathf.Abs(filteredPoint.endPoint.y - point.endPoint.y) <= Threshold &&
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

                // This loop also visits point itself, on top of the seed with count 1; with no
                // close neighbour the result is (s + s) / 2 = s, so an isolated point is
                // unchanged.
                foreach (var otherPoint in filteredPoints)
                {
                    // Start and end are matched separately, so a neighbour can shift this point's
                    // start without touching its end.
                    if (Mathf.Abs(otherPoint.startPoint.x - point.startPoint.x) <= Threshold &&
                        Mathf.Abs(otherPoint.startPoint.y - point.startPoint.y) <= Threshold &&
                        Mathf.Abs(otherPoint.startPoint.z - point.startPoint.z) <= Threshold)
                    {
                        averageStart += otherPoint.startPoint;
                        startCount++;
                    }

                    if (Mathf.Abs(otherPoint.endPoint.x - point.endPoint.x) <= Threshold &&
                        Mathf.Abs(otherPoint.endPoint.y - point.endPoint.y) <= Threshold &&
                        Mathf.Abs(otherPoint.endPoint.z - point.endPoint.z) <= Threshold)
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
