/*
 * Killable visual for one dynamic feature that exposes its strategy. Because T is covariant (out),
 * a visualizer of a derived strategy can stand in for one of a base strategy type.
 */
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.ObjectPool.Abstract;

namespace _Absorber.Core.Maps.GeoJson
{
    public interface IDynamicFeatureVisualizer<out T> : IKillable where T : IFeatureVisualizationStrategy
    {
        T VisualizationStrategy { get; }
        void BuildFeature(DynamicFeature feature);
        void KillFeature();
        void UpdateFeature();
    }
}
