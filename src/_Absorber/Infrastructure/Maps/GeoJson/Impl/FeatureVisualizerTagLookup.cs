/*
 * Maps a feature's "AbsTag" attribute and geometry type to visual settings, which are stored in a
 * serialized list on a singleton asset. TryGetFeaturePropertiesFromTags picks the first list entry
 * whose TagName equals the tag and whose GeometryType equals the feature's OGC geometry type. It
 * then merges that entry over the visualizer properties passed in and reports whether a match was
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using NetTopologySuite;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    [AbsLog("")]
    public class FeatureVisualizerTagLookup : ScriptableObjectSingleton<FeatureVisualizerTagLookup>
    {
        public bool TryGetFeaturePropertiesFromTags(IFeature featureObject, FeatureObjectExtensions.FeatureVisualizerProperties currentVisualizer, out FeatureObjectExtensions.FeatureVisualizerProperties visualizer)
        {
            visualizer = currentVisualizer;
            
            // Entries are scanned in list order, so if several entries share a tag and geometry
            // type, only the first counts. A feature without an "AbsTag" attribute matches
            // nothing.
            var tagToVisualHook = _tagToVisuals.Where(x => featureObject.Attributes.TryGetValue("AbsTag", out string absTag) && absTag == x.TagName)
                .FirstOrDefault(x => featureObject.Geometry.OgcGeometryType == x.GeometryType);

            // With no match, FirstOrDefault yields the default struct, whose TagName is null, so
            // false is returned and visualizer keeps the passed-in value. An entry with an empty
            // TagName is rejected here too, even if it matched.
            if (string.IsNullOrEmpty(tagToVisualHook.TagName))
            {
                return false;
            }

            visualizer = tagToVisualHook.MergeProperties(currentVisualizer);
            return true;
        }


        #region Logging Part
        private static Lazy<ILogger> _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<FeatureVisualizerTagLookup>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => Core.Extensions.Logging.ZLog.GetLogger<FeatureVisualizerTagLookup>());
            }
        }
        #endregion
        
        #region Inner types

        private struct FeatureVisualizerPropertiesTemplate
        {
            public string TagName;
            public OgcGeometryType GeometryType;
            
            public FeatureObjectExtensions.FillStyle FillStyle;

            public float AltitudeOffset;
            public float ScaleMult;
            public int ScaleCurveIndex;

            public bool OverrideFill;
            public FeatureObjectExtensions.FeatureVisualizerFillPropertyInspectorHook FillProperty;

            public bool OverrideStroke;
            public FeatureObjectExtensions.FeatureVisualizerStrokePropertyInstpectorHook StrokeProperty;
            
            /// <summary>
            /// The name always comes from the current properties. Fill and stroke come from the
            /// template only when their Override flag is set. FillStyle, AltitudeOffset, ScaleMult
            /// and ScaleCurveIndex always come from the template. For example, OverrideFill true
            /// with OverrideStroke false gives the template's fill with the current stroke.
            /// </summary>
            public FeatureObjectExtensions.FeatureVisualizerProperties MergeProperties(FeatureObjectExtensions.FeatureVisualizerProperties visualizer)
            {
                var fillProperty = OverrideFill ? FillProperty.GetProperty() : visualizer.FillProperty;
                var strokeProperty = OverrideStroke ? StrokeProperty.GetProperty() : visualizer.StrokeProperty;
                
                return new(visualizer.NameProperty, fillProperty, strokeProperty, FillStyle, AltitudeOffset, ScaleMult, ScaleCurveIndex);
            }
        }

        #endregion
        
        /// <summary>
        /// Serialized by Odin; this list is the only data TryGetFeaturePropertiesFromTags searches.
        /// </summary>
        [OdinSerialize]
        private List<FeatureVisualizerPropertiesTemplate> _tagToVisuals = new();
    }
}
