/*
 * Owns the visualization of one dynamic feature by borrowing a pooled strategy from
 * DynamicFeatureVisualizationLookup. BuildFeature passes this component in as the owner and stores
 * the strategy it gets back. UpdateFeature forwards refresh calls to that strategy. KillFeature
 * raises OnKill and then drops the reference. The intended order is BuildFeature, any number of
 * UpdateFeature calls, then KillFeature. Updates made before a build or after a kill do nothing.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;


namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures
{
    [AbsLog]
    public class DynamicFeatureVisualizer : MonoBehaviour, IDynamicFeatureVisualizer<BaseFeatureVisualizationStrategy>
    {
        public event IKillable.KillHandler OnKill;

        public GameObject OwnerObject => gameObject;

        public BaseFeatureVisualizationStrategy VisualizationStrategy { get; private set; }

        #region Actions

        public void BuildFeature(DynamicFeature feature)
        {
            // Passes itself as the owner of the pooled strategy; a strategy from an earlier build
            // is simply overwritten here.
            VisualizationStrategy = DynamicFeatureVisualizationLookup.Instance.GetVisualizationStrategy(this, feature);
        }

        public void KillFeature()
        {
            // Subscribers are notified before the reference is cleared, so they can still read
            // VisualizationStrategy.
            OnKill?.Invoke(this);
            VisualizationStrategy = null;
        }

        public void UpdateFeature()
        {
            // Null before BuildFeature and after KillFeature, so updates in those states are
            // no-ops.
            if (VisualizationStrategy != null)
            {
                VisualizationStrategy.UpdateVisuals();
            }
        }

        #endregion

        #region Utilities

        [NotNull]
        private static ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DynamicFeatureVisualizer>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(ZLog.GetLogger<DynamicFeatureVisualizer>);
            }
        }

        #endregion
    }
}
