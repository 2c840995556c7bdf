/*
 * Builds signed Street View request URLs for a map locatable and reads the metadata endpoint for
 * the panorama's location and capture date. GetUrl joins the base URI, an optional metadata
 * segment, a fixed size query, a location (plus heading and pitch for a UniversalMapLocatable) and
 * the key, then signs the result with the definition's signature. The metadata methods download
 * JSON through the shared HTTP client and deserialize it into the nested Schema. Aspect ratio and
 * the panorama flag are fixed answers and are not read from the metadata.
 */
using System;
using System.Text.Json.Serialization;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locatable.LocatableUtils;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Managers.HttpClient;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Extensions.MapLocatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Newtonsoft.Json;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Utility
{
    [AbsLog]
    public class GoogleStreetViewImageUrlBuilder : IMapLocatableImageUrlBuilder
    {
        private const string MetadataSegment = "/metadata";
        private const string SizeSegment     = "?size=600x400";
        
        /// <summary>
        /// Google Street View only gives us an aspect ratio of 600x400, so essentially
        /// the width should always be 50% larger than the height of the image
        /// </summary>
        private const float AspectRatio = 1.5f;

        private readonly string _baseUrl;
        private readonly string _apiKey;
        private readonly string _apiSecret;

        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<GoogleStreetViewImageUrlBuilder>());

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // A fresh Lazy is made only if the old one produced a logger, so the next access after
            // this subsystem reset builds a new logger instead of reusing the cached one.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<GoogleStreetViewImageUrlBuilder>());
        }

        public GoogleStreetViewImageUrlBuilder(StreetViewDefinition definition)
        {
            _baseUrl   = definition.UriTemplate;
            // A missing key throws, but a null signature is passed on to the signing step as it
            // is.
            _apiKey    = definition.ApiKey ??
                         throw new ArgumentNullException(nameof(definition), "Missing API Key for google street view");
            _apiSecret = definition.Signature;
        }

        public string GetUrlForMapLocatableImage(IMapLocatable locatable)
        {
            return GetUrl(locatable);
        }

        public async UniTask<Location> GetLocationForMapLocatableImage(IMapLocatable locatable)
        {
            var schema = await DownloadSchema(locatable);
            // Gives null when the response deserializes to null or has no location field.
            return schema?.Location?.ToLocation();
        }

        public UniTask<float?> GetImageAspectRatioFromMetadata(IMapLocatable locatable)
        {
            // No request is made; the constant 1.5 is always returned.
            return new UniTask<float?>(AspectRatio);
        }

        public UniTask<bool> GetIfImageIsPanoFromMetadata(IMapLocatable locatable)
        {
            return new UniTask<bool>(false);
        }

        public async UniTask<string> GetImageHeaderTextForMapLocatableImage(IMapLocatable locatable)
        {
            var schema = await DownloadSchema(locatable);
            // A null schema gives null, and a missing date gives "Date: unknown".
            return schema == null ? null : $"Date: {schema.Date ?? "unknown"}";
        }

        async UniTask<Schema> DownloadSchema(IMapLocatable locatable)
        {
            var url  = GetUrl(locatable, true);
            var json = await AbsHttpClient.GetClient().GetAsString(url);
            return JsonConvert.DeserializeObject<Schema>(json);
        }

        string GetUrl(IMapLocatable locatable, bool isMetadata = false)
        {
            var builder = new System.Text.StringBuilder();

            string segmentString;

            // The runtime type test picks the overload, because overload resolution on the static
            // type alone would always choose the IMapLocatable version.
            if (locatable is UniversalMapLocatable umt)
                segmentString = BuildSegments(umt);
            else
                segmentString = BuildSegments(locatable);

            // The key is appended before signing, so the signature covers it.
            var secretString = $"&key={_apiKey}";
            builder.Append(_baseUrl);

            if (isMetadata)
                builder.Append(MetadataSegment);

            // The size query opens with '?', so every later segment starts with '&', e.g. base +
            // "/metadata?size=600x400&location=lat,lng&key=...".
            builder.Append(SizeSegment);
            builder.Append(segmentString);
            builder.Append(secretString);

            return GoogleSignedUrl.Sign(builder.ToString(), _apiSecret);
        }

        static string BuildSegments(UniversalMapLocatable locatable)
        {
            var coords          = locatable.MapCoords;
            var mapHeading      = locatable.GetMapHeading().eulerAngles;
            // Adding 360 before the modulo keeps results in 0–360; pitch flips the sign of the x
            // rotation, so x=10 gives 350 and x=350 gives 10.
            var heading = (360f + mapHeading.y) % 360;
            var pitch =  (360f - mapHeading.x ) % 360;
            
            // Invariant formatting keeps decimal points as dots under any locale; angles are
            // written with two decimals.
            return FormattableString.Invariant($"&location={coords.Latitude},{coords.Longitude}&heading={heading:F2}&pitch={pitch:F2}");
        }

        static string BuildSegments(IMapLocatable locatable)
        {
            var coords = locatable.MapCoords;

            return FormattableString.Invariant($"&location={coords.Latitude},{coords.Longitude}");
        }

        #region Deserialization Class:

        /// <summary>
        /// Only Date and Location are read from this shape; the other fields are just deserialized.
        /// </summary>
        [Serializable]
        class Schema
        {
            [JsonProperty(PropertyName = "copyright")]
            public string Copyright { get; set; }

            [JsonProperty(PropertyName = "date")] 
            public string Date { get; set; }

            [JsonProperty(PropertyName = "location")]
            public LocationSchema Location { get; set; }

            [JsonProperty(PropertyName = "pano_id")]
            public string PanoramicId { get; set; }

            [JsonProperty(PropertyName = "status")]
            public string Status { get; set; }
        }

        [Serializable]
        class LocationSchema
        {
            [JsonProperty(PropertyName = "lat")]
            public double Lat { get; set; }

            [JsonProperty(PropertyName = "lng")]
            public double Lng { get; set; }

            public Location ToLocation()
            {
                return new Location { Latitude = Lat, Longitude = Lng };
            }
        }

        #endregion
    }
}
