/*
 * Builds WCS coverage request URLs for a geographic bounding box. The constructor appends a fixed
 * query fragment that subsets longitude and latitude in EPSG:4326 and scales the output to a
 * square raster of the given resolution. Format then fills the four edge values under the shared
 * lock and expands the template.
 */
using Microsoft.Geospatial;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using _Absorber.Core.Extensions.Logging;
using UnityEngine;
using System;
using Std;

namespace _Absorber.Core.Utility.UriTemplate
{
    [AbsLog]
   public class WcsUrlTemplateFormatter : DefaultUrlTemplateFormatter
   {
       private const string LKey                       = "Left";
       private const string RKey                       = "Right";
       private const string TKey                       = "Top";
       private const string BKey                       = "Bottom";
       private const string ResolutionKey              = "Res";

       /// <summary>
       /// The fragment starts with '&amp;', so the caller's template must already contain a query
       /// string. Res appears twice, so a resolution of 256 yields SCALESIZE=i(256),j(256).
       /// </summary>
       private const string Request = "&subset=Long({Left},{Right})&subset=Lat({Bottom},{Top})&subsettingcrs=epsg:4326&SCALESIZE=i({Res}),j({Res})";
       
        public WcsUrlTemplateFormatter(string template, int resolution, string apiKey = null) : base(template + Request, apiKey)
        {
            Substitutes[ResolutionKey] = resolution.ToString();
        }

        public string Format(GeoBoundingBox boundingBox)
        {
            lock (FormatLock)
            {
                // Left and Bottom come from the bottom-left corner, Right and Top from the
                // top-right, e.g. a box from (10°E, 45°N) to (11°E, 46°N) gives Long(10,11) and
                // Lat(45,46).
                var min = boundingBox.BottomLeft;
                var max = boundingBox.TopRight;
                // Formatted with the invariant culture, so the decimal separator in the URL
                // does not depend on the current culture.
                Substitutes[LKey] = FormattableString.Invariant($"{min.LongitudeInDegrees}");
                Substitutes[RKey] = FormattableString.Invariant($"{max.LongitudeInDegrees}");
                Substitutes[TKey] = FormattableString.Invariant($"{max.LatitudeInDegrees}");
                Substitutes[BKey] = FormattableString.Invariant($"{min.LatitudeInDegrees}");

                return Std.UriTemplate.Expand(Template, Substitutes);
            }
        }

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Replaces an already-created logger at subsystem registration so that it is fetched
        /// again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod() {
            if (_loggerLazy.IsValueCreated){
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<WcsUrlTemplateFormatter>());
            }
        }
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<WcsUrlTemplateFormatter>());
    }
}
