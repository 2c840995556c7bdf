/*
 * An edit tool that mirrors geometry changes into a display object borrowed from
 * DynamicFeatureObjectManager. CreateFeature returns any previous display object and binds a new
 * one to the new feature. Each coordinate, property or altitude change calls the base
 * implementation first and then refreshes the display. Dispose hands the display object back to
 * the manager.
 */
#nullable enable
using System;
using System.Collections.Generic;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools
{
    [AbsLog]
    [Serializable]
    public class FeatureObjectPreviewTool : BaseFeatureObjectEditTool
    {
        /// <summary>
        /// Null until CreateFeature runs and again after Dispose. Each refresh checks it first.
        /// </summary>
        private DynamicFeatureVisualizer? _currentVisualization;
        
        public FeatureObjectPreviewTool() : base(null) { }

        public override DynamicFeature CreateFeature(
            IEnumerable<NetworkLocation> pointLocations,
            DynamicFeatureGeometryType geometryType)
        {
            // The previous display object is returned so repeated CreateFeature calls don't leave
            // stale shapes visible.
            if(_currentVisualization != null)
                DynamicFeatureObjectManager.Instance.ReturnManualVisual(_currentVisualization);
            
            var feature = base.CreateFeature(pointLocations, geometryType);
            _currentVisualization = DynamicFeatureObjectManager.Instance.AddManualVisual(feature);
            
            return feature;
        }

        public override void UpdateFeatureProperties()
        {
            base.UpdateFeatureProperties();

            if (_currentVisualization != null)
                _currentVisualization.UpdateFeature();
        }

        public override void AddCoordinateToFeature(NetworkLocation newLocation)
        {
            base.AddCoordinateToFeature(newLocation);
            
            if (_currentVisualization != null)
                _currentVisualization.UpdateFeature();
        }

        public override void EditCoordinateInFeature(NetworkLocation newLocation)
        {
            base.EditCoordinateInFeature(newLocation);
            
            if (_currentVisualization != null)
                _currentVisualization.UpdateFeature();
        }

        public override void InsertCoordinateIntoFeature(NetworkLocation newLocation)
        {
            base.InsertCoordinateIntoFeature(newLocation);
            
            if (_currentVisualization != null)
                _currentVisualization.UpdateFeature();
        }

        public override void RemoveCoordinateFromFeature()
        {
            base.RemoveCoordinateFromFeature();
            
            if (_currentVisualization != null)
                _currentVisualization.UpdateFeature();
        }

        public override void Dispose()
        {
            base.Dispose();
            
            // Returning the object is skipped when no manager instance exists. The reference is
            // dropped either way.
            if(_currentVisualization != null && MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance != null)
                MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.ReturnManualVisual(_currentVisualization);
            _currentVisualization = null;
        }

        /// <summary>
        /// Only the display needs refreshing, because the altitude type affects the visualization,
        /// not the stored coordinates.
        /// </summary>
        protected override void OnAltitudeTypeUpdated()
        {
            if (_currentVisualization != null)
                _currentVisualization.UpdateFeature();
        }
    }
}
