/*
 * Looks up places matching a typed address and returns them with a name, a location and a zoom
 * level. When the app is not disconnected it asks GooglePlaceSearch first, and falls back to the
 * offline path if that yields nothing. The offline path sends a WFS GetFeature query to the
 * GeoServer, parses the GeoJSON reply, and sorts features by Levenshtein distance to the query. It
 * then turns each feature into a location at the center of its bounding box. A separate helper
 * converts the map's visible corners into a GeoBoundingBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using ZLogger;
using _Absorber.Core;
using _Absorber.Core.Singleton;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using Microsoft.Geospatial;
using UnityEngine;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.API.AddressSearch;

using Location = _Absorber.Core.Maps.Locations.Location;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using _Absorber.Settings.Raw;

namespace _Absorber.Infrastructure.Maps.Extensions
{
    [AbsLog]
    public static class AbsorberMapExtensions
    {
        /// <summary>
        /// Queries that fail this pattern produce an empty request and so no results. It allows
        /// digits, Latin letters, the Hebrew block, an Arabic letter range, space and a few
        /// punctuation marks.
        /// </summary>
        private static readonly Regex Pattern = new Regex(@"^[0-9a-zA-Z\u0590-\u05FF\u0621-\u064A\-,._'"" ]+$"); //regex to ensure characters are valid
        /// <summary>
        /// The logger is created on first use; the runtime-init hook at the end of this class
        /// replaces it if one was already created.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger(nameof(AbsorberMapExtensions)));
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Because this path starts with "/", combining it with the GeoServer base replaces any
        /// path the base URI had.
        /// </summary>
        private static readonly Uri QueryUri = new Uri("/geoserver/osm/ows?", UriKind.Relative);

        /// <summary>
        /// Offline results always set zoom to DefaultZoom.
        /// </summary>
        public record struct LocationWithNameAndZoom
        {
            public Location location;
            public float? zoom;
            public string name;
        }

        private const int DefaultZoom = 15;

        /// <summary>
        /// A cancellation seen after the online call returns an empty list rather than falling
        /// back. Only a non-cancelled empty online result triggers the offline search.
        /// </summary>
        public static async UniTask<List<LocationWithNameAndZoom>> SearchForAddress(this AbsorberMap map, string partialAddress, bool useLocation = false, System.Threading.CancellationToken cancellationToken = default)
        {
            if(MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.CurrentOnlineStatus == ApplicationSettingsManager.OnlineStatus.Disconnected)
            {
                Logger.ZLogTrace($"Application is offline: Performing offline search");
                return await SearchForAddressOffline(partialAddress, cancellationToken);
            }
            else
            {
                Logger.ZLogTrace($"Application is online: Performing GooglePlace search");
            }

            var names = await GooglePlaceSearch.SearchForAddressOnline(map.GetMapCenterLatLong(), partialAddress, useLocation, cancellationToken);

            if (cancellationToken.IsCancellationRequested)
            {
                return new List<LocationWithNameAndZoom>();
            }
            
            if (names.Count < 1)
            {
                Logger.ZLogTrace($"Online search returned zero locations: Performing offline search");
                names = await SearchForAddressOffline(partialAddress, cancellationToken);
            }

            return names;
        }

        //name of the location found { location, zoom level }
        private static async UniTask<List<LocationWithNameAndZoom>> SearchForAddressOffline(string query, CancellationToken token)
        {
            List<IFeature> featureCollection = await GetSearchedFeatureCollection(query, token);

            if (token.IsCancellationRequested)
            {
                return new List<LocationWithNameAndZoom>();
            }

            List<LocationWithNameAndZoom> names = new List<LocationWithNameAndZoom>();

            string name = string.Empty;
            foreach (IFeature feature in featureCollection)
            {
                if (feature.Attributes.TryGetValue("name", out string rawName))
                {
                    var unescaped = System.Text.RegularExpressions.Regex.Unescape(rawName);
                    name = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(unescaped));
                }

                string name_english = name;
                if (feature.Attributes.TryGetValue("name_en", out string name_en))
                {
                    name_english = name_en;
                    // The English name replaces the native one when the native name has Arabic
                    // script or the query has no Hebrew. For example, a Latin query "Haifa" gets
                    // the name_en value, while a Hebrew query keeps the Hebrew name.
                    if (ContainsArabic(name) || !ContainsHebrew(query))
                    {
                        name = name_english;
                    }
                }

                var location = new Location();
                // This is the center of the geometry's bounding box, not the geometry's own
                // centroid. Y is latitude and X is longitude.
                var centroid = feature.Geometry.Envelope.Centroid;
                location.Latitude = centroid.Y;
                location.Longitude = centroid.X;

                // Deduplicates by displayed name, keeping the first entry. Since features arrive
                // sorted by distance, the kept entry is the closest match.
                if (!names.Exists(e => e.name == name))
                {
                    names.Add(new LocationWithNameAndZoom { name = name, location = location, zoom = DefaultZoom });
                }
            }

            Logger.ZLogTrace($"Offline Search found {names.Count} locations");

            return names;
        }

        /// <summary>
        /// Uses the same request and sorting as the named search, but keeps every feature's
        /// location with no naming or deduplication.
        /// </summary>
        public async static UniTask<List<Location>> SearchForAddressLocationOffline(string query, CancellationToken token)
        {
            var featureCollection = await GetSearchedFeatureCollection(query, token);

            if (token.IsCancellationRequested)
            {
                return new List<Location>();
            }

            var locations = featureCollection.Select(feature =>
                feature.Geometry.Envelope.Centroid).Select(coords =>
                    new Location { Latitude = coords.Y, Longitude = coords.X }).ToList();
            return locations;
        }

        public static GeoBoundingBox GetMapGeoBoundingBox(this AbsorberMap map)
        {
            map.GetMapCorners(out double minLongtitude, out double minLatitude, out double maxLongtitude, out double maxLatitude);

            // The northwest corner pairs the maximum latitude with the minimum longitude. The
            // southeast corner pairs the minimum latitude with the maximum longitude.
            var northWest = new LatLon(maxLatitude, minLongtitude);
            var southEast = new LatLon(minLatitude, maxLongtitude);

            return new GeoBoundingBox(northWest, southEast);
        }

        private static async UniTask<List<IFeature>> GetSearchedFeatureCollection(string query, CancellationToken token)
        {
            var geoserverPath = DataPath.GeoServerPathUri;

            string searchRequest = GetSearchRequest(query, geoserverPath);
            // A null reply from a failed, non-success or cancelled request becomes an empty list,
            // so callers never see null.
            List<IFeature> featureCollection = (await PerformRequest(searchRequest, token) ?? new FeatureCollection()).ToList();

            //levenshtein distance sort, closest matches are first
            featureCollection.Sort((a, b) =>
                LevenshteinDistance.Compute(a.Attributes.GetValueOrDefault("name_en", string.Empty) +
                    a.Attributes.GetValueOrDefault("name", string.Empty),
                    query) -
                LevenshteinDistance.Compute(b.Attributes.GetValueOrDefault("name_en", string.Empty) +
                    b.Attributes.GetValueOrDefault("name", string.Empty),
                    query));

            return featureCollection;
        }

        /// <summary>
        /// Returns an empty collection when the pattern check rejected the query. Returns null on a
        /// non-success status, on cancellation, or on any exception, since the catch swallows
        /// everything.
        /// </summary>
        private static async UniTask<FeatureCollection> PerformRequest(string req, CancellationToken token)
        {
            if (string.IsNullOrEmpty(req))
                return new FeatureCollection();

            try
            {
                // A new client is created and disposed for each request.
                using var client = new HttpClient();
                using var result = await client.GetAsync(req, token);
                if (!result.IsSuccessStatusCode || token.IsCancellationRequested) { return null; }
                string content = await result.Content.ReadAsStringAsync();
                if (token.IsCancellationRequested) { return null; }
                return new GeoJsonReader().Read<FeatureCollection>(content);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a WFS 1.0.0 GetFeature URL against the given layer, limited to 25 features and
        /// sorted by z_order descending.
        /// </summary>
        private static string GetSearchRequest(string query, Uri endPoint, string osmLayer = "osm_places")
        {
            //skip any invalid text as early as possible
            if (!Pattern.Match(query).Success)
            {
                return string.Empty;
            }

            //sanitize input
            query = query.Replace("'", "''");
            query = query.Replace(" ", "%20");
            Uri query_uri = new Uri(endPoint, QueryUri);

            //rest of the query
            StringBuilder searchRequest = new StringBuilder();
            searchRequest.Append(query_uri.AbsoluteUri);
            searchRequest.Append("request=GetFeature&service=WFS&version=1.0.0");
            searchRequest.Append("&typeName=osm:" + osmLayer);
            searchRequest.Append("&maxFeatures=25");
            searchRequest.Append("&sortBy=z_order D");
            // %25 is an encoded "%", the ilike wildcard, so the filter matches the query anywhere
            // in name or name_en, ignoring case. For example, "Tel Aviv" becomes ilike
            // '%25Tel%20Aviv%25'.
            searchRequest.Append("&cql_filter=name ilike '%25" + query + "%25' or name_en ilike '%25" + query + "%25'");
            searchRequest.Append("&outputFormat=application%2Fjson");

            return searchRequest.ToString();
        }

        private static bool ContainsArabic(string s) => Regex.IsMatch(s, @"[\p{IsArabic}]+");
        private static bool ContainsHebrew(string s) => Regex.IsMatch(s, @"[\p{IsHebrew}]+");

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Replacing an already created logger lets the next use fetch a fresh one.
            // SubsystemRegistration runs this early in startup, before scenes load.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger(nameof(AbsorberMapExtensions)));
            }
        }
    }
    /// <summary>
    /// Edit distance: the fewest single-character insertions, deletions or substitutions needed to
    /// turn s into t.
    /// </summary>
    static class LevenshteinDistance
    {
        public static int Compute(string s, string t)
        {
            int n = s.Length;
            int m = t.Length;
            // d[i, j] holds the distance between the first i characters of s and the first j
            // characters of t.
            int[,] d = new int[n + 1, m + 1];

            if (n == 0)
            {
                return m;
            }

            if (m == 0)
            {
                return n;
            }

            // The first column and first row hold the cost of building a prefix from an empty
            // string, which equals its length.
            for (int i = 0; i <= n; d[i, 0] = i++)
            {
            }

            for (int j = 0; j <= m; d[0, j] = j++)
            {
            }

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;

                    // Takes the cheapest of a deletion, an insertion, or a match or substitution.
                    // For example, "cat" against "cut" differs only at the middle character, so
                    // the result is 1.
                    d[i, j] = Math.Min(
                        Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                        d[i - 1, j - 1] + cost);
                }
            }

            return d[n, m];
        }
    }
}
