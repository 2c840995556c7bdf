/*
 * Serialized style asset that holds map feature settings for one class and a list of types, and
 * builds visualizer properties for a single feature. It registers itself with the OsmCssSelector
 * singleton, which matches features to styles by StyleClass and StyleType and then calls
 * GetProperties on the chosen style.
 */
using System.Collections.Generic;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using NetTopologySuite.Features;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager
{
    [CreateAssetMenu(fileName = "OsmCssStyle", menuName = "ScriptableObjects/Osm/OsmCssStyle")]
    public class OsmCssStyle : SerializedScriptableObject
    {
        /// <summary>
        /// Compared exactly with a feature's class attribute.
        /// </summary>
        [SerializeField]
        private string styleClass;
        
        /// <summary>
        /// A feature matches when its type attribute equals any entry in this list.
        /// </summary>
        [SerializeField]
        private List<string> styleType;
        
        [SerializeField]
        private List<string> styleTags = new();

        [SerializeField]
        private Color color;

        [SerializeField]
        private Color colorFill;

        [SerializeField]
        private FeatureObjectExtensions.FillStyle fillStyle;

        [SerializeField]
        private float altitudeOffsetMeters;
        
        [SerializeField]
        private float scale = 1;
        
        [SerializeField]
        private int scaleCurveIndex = 3;

        public string StyleClass => styleClass;

        public List<string> StyleType => styleType;
        
        public List<string> StyleTags => styleTags;
        public Color Color => color;
        public Color ColorFill => colorFill;
        public FeatureObjectExtensions.FillStyle FillStyle => fillStyle;
        public float AltitudeOffsetMeters => altitudeOffsetMeters;
        public float Scale => scale;

        /// <summary>
        /// The returned properties take this asset's fill style and fixed 1 and 0 arguments rather
        /// than this asset's colour fields; only scale varies per feature.
        /// </summary>
        public FeatureObjectExtensions.FeatureVisualizerProperties GetProperties(string name, string nameEn, IAttributesTable properties)
        {
            // A positive z_order multiplies the base scale: scale 1.5 with z_order 4 gives 6. A
            // missing, zero or negative z_order leaves it at 1.5.
            float nScale = scale;
            if (properties.TryGetValue("z_order", out int zOrder) && zOrder > 0)
            {
                nScale *= zOrder;
            }
            return new FeatureObjectExtensions.FeatureVisualizerProperties(
                properties,
                fillStyle,
                nScale,
                1,
                0);
        }

        /// <summary>
        /// Both mapper methods act on the one shared selector instance, so registration is shared
        /// by every caller. AddToMapper leaves an asset that is already present unchanged.
        /// </summary>
        public bool IsInMapper()
        {
            return OsmCssSelector.Instance.ContainsStyle(this);
        }
        
        public void AddToMapper()
        {
            OsmCssSelector.Instance.AddCssStyle(this);
        }
    }
}
