/*
 * Compares feature id/feature pairs by key alone, and hashes only the key to match. Two pairs with
 * the same DynamicFeatureId count as equal even when their DynamicFeature values differ.
 */
using System.Collections.Generic;
using Microsoft.Maps.Unity;

namespace _Absorber.Core.Maps.Features.Network
{
    public class DynamicFeatureSortedComparer : IEqualityComparer<KeyValuePair<DynamicFeatureId, DynamicFeature>>
    {
        public bool Equals(KeyValuePair<DynamicFeatureId, DynamicFeature> x, KeyValuePair<DynamicFeatureId, DynamicFeature> y)
        {
            return x.Key.Equals(y.Key);
        }
        
        public int GetHashCode(KeyValuePair<DynamicFeatureId, DynamicFeature> obj)
        {
            return System.HashCode.Combine(obj.Key);
        }
    }
}
