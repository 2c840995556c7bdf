/*
 * Builds WMS request URLs for a geographic box. The constructor appends a fixed query of box,
 * size, projection and format to the caller's template and stores the square resolution. Format
 * then writes the four box edges into the shared Substitutes map and expands the template. The
 * lock keeps concurrent calls from mixing one box's edges with another's.
 */
using Microsoft.Geospatial;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using _Absorber.Core.Extensions.Logging;
using UnityEngine;
using System;

namespace _Absorber.Core.Utility.UriTemplate
{
    [AbsLog]
    public class WmsUrlTemplateFormatter : DefaultUrlTemplateFormatter
    {
        private const string LKey = "Left";
        private const string RKey = "Right";
        private const string TKey = "Top";
        private const string BKey = "Bottom";
        private const string ResolutionKey = "Res";
       
        /// <summary>
        /// WMS bbox order is left, bottom, right, top, e.g. bbox=10,50,11,51 for a one-degree tile.
        /// The template must already have a query string.
        /// </summary>
        private const string Request = "&bbox={Left},{Bottom},{Right},{Top}&width={Res}&height={Res}&srs=EPSG%3A4326&styles=&format=image%2Fgeotiff";
        

        /// <summary>
        /// The resolution is stored once as text, so every request asks for a square image, e.g.
        /// 256 gives width=256&amp;height=256.
        /// </summary>
        public WmsUrlTemplateFormatter(string template, int resolution, string apiKey) : base (template + Request, apiKey)
        {
            Substitutes[ResolutionKey] = resolution.ToString();           
        }
        

        public string Format(GeoBoundingBox boundingBox)
        {
            // Substitutes is written and then read by Expand, so both steps stay under one lock.
            lock (FormatLock)
            {
                var min = boundingBox.BottomLeft;
                var max = boundingBox.TopRight;
                // Culture-invariant formatting; values come straight from the box corners.
                Substitutes[LKey] = FormattableString.Invariant($"{min.LongitudeInDegrees}");
                Substitutes[RKey] = FormattableString.Invariant($"{max.LongitudeInDegrees}");
                // A box from (10, 50) to (11, 51) gives bbox=10,50,11,51.
                Substitutes[TKey] = FormattableString.Invariant($"{max.LatitudeInDegrees}");
                Substitutes[BKey] = FormattableString.Invariant($"{min.LatitudeInDegrees}");
                
                return Std.UriTemplate.Expand(Template, Substitutes);
            }
        }
        
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Rebuilds a logger left over from an earlier play session when domain reload is off.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod() {
            if (_loggerLazy.IsValueCreated){
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<WmsUrlTemplateFormatter>());
            }
        }
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<WmsUrlTemplateFormatter>());
    }
}
