/*
 * Picks a visual style for a map feature from its attributes and turns that style into visualizer
 * properties. BuildProperties reads the feature's name fields, then looks for a registered style
 * using the feature's class and type attributes, and falls back to the default style when none
 * fits. Styles enter the lookup through AddCssStyle, which OsmCssStyle assets call on the shared
 * singleton instance.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using NetTopologySuite.Features;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager
{
    [CreateAssetMenu(fileName = "OsmCssSelector", menuName = "ScriptableObjects/Osm/OsmCssSelector")]
    public class OsmCssSelector : ScriptableObjectSingleton<OsmCssSelector>
    {
        /// <summary>
        /// Used when a feature lacks a class or type attribute, or when no registered style matches
        /// them.
        /// </summary>
        [SerializeField]
        private OsmCssStyle defaultStyle;

        [SerializeField]
        private HashSet<OsmCssStyle> styleLookup = new();

        public FeatureObjectExtensions.FeatureVisualizerProperties BuildProperties(IAttributesTable properties)
        {   
            const string defaultInitName = "DefaultFeature";

            var name = defaultInitName;
            if (properties.TryGetValue("name", out string tempName))
            {
                var actual = Regex.Unescape(tempName);
                name =  Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(actual));
            }

            string nameEn = name;
            if (properties.TryGetValue("name_en", out string tempNameEn))
            {
                nameEn = tempNameEn;
            }
            
            // Both attributes are required, and with either one missing no lookup is tried.
            if (!(properties.TryGetValue("class", out string cssClass) &&
                properties.TryGetValue("type", out string cssType)))
            {
                return defaultStyle.GetProperties(name, nameEn, properties);
            }
            
            // A style matches when its class equals the feature's class exactly and its type list
            // contains the feature's type. With several matches, the first in the set's
            // enumeration order wins.
            return styleLookup
                .Where(x => x.StyleClass == cssClass && x.StyleType.Contains(cssType))
                .DefaultIfEmpty(defaultStyle)
                .First().GetProperties(name, nameEn, properties);
        }

        public bool ContainsStyle(OsmCssStyle style)
        {
            return styleLookup.Contains(style);
        }

        public void AddCssStyle(OsmCssStyle style)
        {
            if(ContainsStyle(style)) return;
            styleLookup.Add(style);
        }
    }
}
