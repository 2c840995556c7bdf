/*
 * Defines the base for filters that take a list of intersection points and return a filtered list,
 * using a threshold each subclass passes to the constructor.
 */
using System.Collections.Generic;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Filters
{
    public abstract class IntersectionFilter
    {
        protected readonly float Threshold;

        protected IntersectionFilter(float threshold)
        {
            this.Threshold = threshold;
        }

        public abstract List<IntersectionPoint> Filter(List<IntersectionPoint> intersectionPoints);
    }
}
