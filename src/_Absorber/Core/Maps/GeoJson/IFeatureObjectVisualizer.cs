/*
 * Killable visual for one NetTopologySuite feature; it is built or updated from an IFeature, and
 * its layer name is set separately.
 */
using _Absorber.Core.ObjectPool.Abstract;
using NetTopologySuite.Features;
using UnityEngine;

namespace _Absorber.Core.Maps.GeoJson
{
    public interface IFeatureObjectVisualizer : IKillable
    {
        void BuildFeature(IFeature feature);
        void KillFeature();
        void UpdateFeature(IFeature feature);
        
        void SetFeatureLayer(string layerName);
    }
}
