/*
 * Killable visual for one active feature: built from the feature, updated from a new geometry, and
 * torn down by KillFeature.
 */
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Core.ObjectPool.Abstract;

namespace _Absorber.Core.Maps.GeoJson
{
    public interface IActiveFeatureVisualizer : IKillable
    {
        void BuildFeature(ActiveFeature feature);
        void KillFeature();
        void UpdateFeature(ActiveFeatureGeometry feature);
    }
}
