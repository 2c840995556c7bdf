/*
 * Visual strategy for a dynamic feature: assign a feature with SetFeature, then redraw with
 * UpdateVisuals. It is also a killable component.
 */
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.ObjectPool.Abstract;

namespace _Absorber.Core.Maps.GeoJson.Core
{
    public interface IFeatureVisualizationStrategy : IKillableComponent
    {
        void SetFeature(DynamicFeature newFeature);
        void UpdateVisuals();
    }
}
