/*
 * Searches the Google Places text-search web service for places that match a typed address, and
 * turns each result into a named map location with a zoom level. SearchForAddressOnline builds the
 * request URL and fetches it through the shared HTTP client. It then deserializes the JSON into
 * the private structs at the bottom of the class and maps each result's location and viewport into
 * a LocationWithNameAndZoom. One static token source is shared by all calls, so starting a new
 * search cancels the one still in flight. Network errors, parse errors, cancellation and a non-OK
 * status all end in an empty list instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using _Absorber.Core.Managers.HttpClient;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Services.Provider;
using Newtonsoft.Json;
using Cysharp.Threading.Tasks;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Infrastructure.API.AddressSearch
{
    public static class GooglePlaceSearch
    {
        /// <summary>
        /// Returns results in response order, with duplicate names dropped. When useLocation is
        /// set, the query is biased toward location; the 10000 m radius parameter is sent either
        /// way. timeout is in seconds.
        /// </summary>
        public static async UniTask<List<AbsorberMapExtensions.LocationWithNameAndZoom>> SearchForAddressOnline(_Absorber.Core.Maps.Locations.Location location, string partialAddress, bool useLocation = false, CancellationToken cancellationToken = default, float timeout = 10f)
        {
            // Linked to the caller's token, so either the caller or the timeout below can cancel
            // the request. It is disposed in the finally block.
            var timeOutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                timeOutSource.CancelAfter(TimeSpan.FromSeconds(timeout));
                
                // Cancels any previous search that is still awaiting its response, then replaces
                // the shared source with one linked to this call's timeout. Only the newest
                // search's result therefore gets past the cancellation check below.
                _searchLock.Cancel();
                _searchLock.Dispose();
                _searchLock = CancellationTokenSource.CreateLinkedTokenSource(timeOutSource.Token);
                var jointToken = _searchLock.Token;
                
                var addressReturn = new List<AbsorberMapExtensions.LocationWithNameAndZoom>();
                // Any Hebrew letter in the query asks for Hebrew result names; everything else,
                // including a null query, uses US English.
                var lang = ContainsHebrew(partialAddress ?? "") ? "he" : "en-US";
                // Falls back to an empty key when no PlacesSearchDefinition is registered.
                var apiKey = ServiceLocator.GetByType<PlacesSearchDefinition>()?.FirstOrDefault()?.Definition.ApiKey ?? "";
                // Coordinates are narrowed to float and formatted with the invariant culture, so
                // the decimal separator is always a dot; %2C is the escaped comma between latitude
                // and longitude.
                var url =
                    $"https://maps.googleapis.com/maps/api/place/textsearch/json?query=" +
                    $"{Uri.EscapeDataString(partialAddress ?? "")}" +
                    $"{(useLocation ? $"&location={((float)location.Latitude).ToString(CultureInfo.InvariantCulture)}%2C{((float)location.Longitude).ToString(CultureInfo.InvariantCulture)}" : "")}" +
                    $"&radius=10000" +
                    $"&language={lang}" +
                    $"&key={apiKey}";

                GoogleSearchResponse googleSearch;
                string webString = null;

                try
                {
                    // Cancellation through jointToken shows up here as an exception, and it is
                    // swallowed along with HTTP and JSON errors.
                    webString = await AbsHttpClient.GetClient().GetAsString(url, jointToken);
                    googleSearch = JsonConvert.DeserializeObject<GoogleSearchResponse>(webString);
                }
                catch (Exception)
                {
                    return addressReturn;
                }
                
                // Checked again after the await because a newer search may have cancelled this one
                // just as the response arrived. Only a status of exactly OK is accepted.
                if (jointToken.IsCancellationRequested || string.IsNullOrEmpty(webString) || googleSearch.Status != "OK") return addressReturn;
                
                foreach (var ResponseAddress in googleSearch.Addresses)
                {
                    var placeName = ResponseAddress.Name;

                    // Names are compared exactly, so of several results with the same name only
                    // the first is kept, even if they are at different places.
                    if (!addressReturn.Exists(e => e.name == placeName))
                    {
                        addressReturn.Add(new AbsorberMapExtensions.LocationWithNameAndZoom()
                        {
                            name = placeName,
                            location = new Core.Maps.Locations.Location()
                            {
                                Longitude = ResponseAddress.Geometry.location.Longitude,
                                Latitude = ResponseAddress.Geometry.location.Latitude
                            },
                            zoom = LocationMapService.Instance.GetZoomForBoundingBox(ResponseAddress.Geometry.viewport.SouthWest.Longitude,ResponseAddress.Geometry.viewport.SouthWest.Latitude,ResponseAddress.Geometry.viewport.NorthEast.Longitude,ResponseAddress.Geometry.viewport.NorthEast.Latitude)
                        });
                    }
                }

                return addressReturn;
            }
            finally
            {
                timeOutSource.Dispose();
            }
        }
        
        /// <summary>
        /// Replaced on every call and never null; the initial instance gives the first Cancel and
        /// Dispose something to act on.
        /// </summary>
        private static CancellationTokenSource _searchLock = new();
        
        private static bool ContainsHebrew(string s)
        {
            // Matches any character in the Unicode Hebrew block; the + makes no difference to a
            // yes/no match.
            return Regex.IsMatch(s, @"[\p{IsHebrew}]+");
        }

        #region JSONStructs
        /// <summary>
        /// Private mirrors of the response JSON. JsonProperty maps the service's snake_case and
        /// short key names onto these members, and keys absent from the JSON leave default values.
        /// </summary>
        [Serializable]
        private struct GoogleSearchResponse
        {
            [JsonProperty(PropertyName = "results")]
            [OdinSerialize]
            public ResponseAddress[] Addresses { get; set; }
            
            [JsonProperty(PropertyName = "status")]
            [OdinSerialize]
            public string Status { get; set; }
        }
        
        [Serializable]
        private struct ResponseAddress
        {
            [JsonProperty(PropertyName = "formatted_address")]
            [OdinSerialize]
            public string FormattedAddress { get; set; }
            
            [JsonProperty(PropertyName = "geometry")]
            [OdinSerialize]
            public Geometry Geometry { get; set; }
            
            [JsonProperty(PropertyName = "name")]
            [OdinSerialize]
            public string Name { get; set; }
        }
        
        [Serializable]
        private struct Geometry
        {
            [JsonProperty(PropertyName = "location")]
            [OdinSerialize]
            public LocationData location { get; set; }
            
            [JsonProperty(PropertyName = "viewport")]
            [OdinSerialize]
            public Viewport viewport { get; set; }
        }
        
        [Serializable]
        private struct LocationData
        {
            [JsonProperty(PropertyName = "lat")]
            [OdinSerialize]
            public double Latitude { get; set; }
            
            [JsonProperty(PropertyName = "lng")]
            [OdinSerialize]
            public double Longitude { get; set; }
        }

        [Serializable]
        private struct Viewport
        {
            [JsonProperty(PropertyName = "northeast")]
            [OdinSerialize]
            public LocationData NorthEast { get; set; }
            
            [JsonProperty(PropertyName = "southwest")]
            [OdinSerialize]
            public LocationData SouthWest { get; set; }

        }
        
        #endregion
        
    }
}
