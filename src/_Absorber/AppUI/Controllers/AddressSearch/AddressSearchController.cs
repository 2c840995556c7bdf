/*
 * Drives a search bar that either moves the map to typed coordinates or runs an address search and
 * lists the matches. Each text change is trimmed and tested against three coordinate patterns;
 * coordinate-shaped text cancels any search, anything else starts a cancellable async lookup whose
 * first eight result names fill the dropdown. Submitting picks the first result if there is one,
 * otherwise parses the text as shorthand UTM, decimal degrees or full UTM. Every move ends in a
 * bounds check and a server RPC. OnSerialize must run before Bind, Unbind or Dispose, since they
 * use the bar it finds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using _Absorber.AppUI.Builder.Elements;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using Cysharp.Threading.Tasks;
using CoordinateSharp;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Ulink.Runtime;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;
using ZLogger;

namespace _Absorber.AppUI.Controllers.AddressSearch
{
    [AbsLog]
    public class AddressSearchController : IUlinkController, IDisposable
    {
        /// <summary>
        /// Text of this length or shorter, e.g. "ab", clears the list instead of searching; "abc"
        /// is the first length that searches.
        /// </summary>
        private const int MinimumKeyCount = 2;
        /// <summary>
        /// Caps the dropdown only; the full result list is kept, so a dropdown index is also an
        /// index into it.
        /// </summary>
        private const int MaximalDisplayedOptions = 8;
        
        /// <summary>
        /// Absolute limits checked in GoToLocationCoords; a latitude of 86 or -86 shows the
        /// out-of-bounds popup instead of moving.
        /// </summary>
        private const int MaximalLatCoordinate = 85;
        private const int MaximalLongCoordinate = 180;

        /// <summary>
        /// Two space-separated signed decimals, e.g. "32.08 34.78", read as latitude then
        /// longitude.
        /// </summary>
        private const string DecimalCoordinates = @"^-?\d+(\.\d+)?\s+-?\d+(\.\d+)?$";
        /// <summary>
        /// An optional letter, a two-digit zone with a band letter, then easting and northing, e.g.
        /// "36R 500000 3500000".
        /// </summary>
        private const string UtmCoordinates = @"^([c-hC-Hx-zX-Z]{1})?\d{2}[a-zA-Z]\s+\d+(\.\d+)?\s+\d+(\.\d+)?$";
        /// <summary>
        /// Two bare numbers of at least four digits, e.g. "12345 67890"; such text also matches
        /// DecimalCoordinates, which is why this pattern is tested first.
        /// </summary>
        private const string FourDigitCoordinates = @"^\s*\d{4,}\s+\d{4,}\s*$";

        private CancellationTokenSource? _searchCancellationToken;
        private SearchBarElement? _searchBar;

        /// <summary>
        /// Static, so every controller shares one popup data object, built on first display and
        /// shown again on each later out-of-bounds input.
        /// </summary>
        private static readonly Lazy<IPopupData> LazyPopInfo = new Lazy<IPopupData>(() =>
            new MessagePopup()
                .SetContent(Locale_Warnings.CoordinatesOutOfBounds)
                .SetMessageType(PopupMessageType.Error)
                .SetDuration(PopupDuration.Regular));

        private IPopupData OutOfBoundsPopup => LazyPopInfo.Value;

        private string _lastSearchText = string.Empty;
        /// <summary>
        /// Passed to the UTM to latitude/longitude conversion, with CoordinateSharp's eager
        /// calculations turned off.
        /// </summary>
        private readonly EagerLoad _loader = new EagerLoad(false)
        {
            Extensions = new EagerLoad_Extensions(false)
        };
        /// <summary>
        /// Handed to the search bar in Bind and cleared on cancel; results from Search are shown
        /// through a fresh list instead.
        /// </summary>
        private readonly List<string> _dropdownLocations = new List<string>();
        /// <summary>
        /// Full results behind the dropdown; replaced by each completed search and emptied on
        /// selection or cancel.
        /// </summary>
        private List<Infrastructure.Maps.Extensions.AbsorberMapExtensions.LocationWithNameAndZoom> _locationList = new List<Infrastructure.Maps.Extensions.AbsorberMapExtensions.LocationWithNameAndZoom>();

        public bool RuntimeOnly => false;

        [UsedImplicitly]
        public AddressSearchController() { }
        
        public void OnSerialize(UnityEngine.UIElements.VisualElement element)
        {
            _searchBar = element.Q<SearchBarElement>();
        }

        public void Bind()
        {
            // Subscribes the three search-bar events; OnSerialize must already have found the bar.
            _searchBar!.SetSearchList(_dropdownLocations);
            _searchBar.IndexSelected += OnElementClicked;
            _searchBar.Submitted += OnSearchSubmit;
            _searchBar.Changed += OnFieldChanged;
        }

        public void Unbind()
        {
            _searchBar!.IndexSelected -= OnElementClicked;
            _searchBar.Submitted -= OnSearchSubmit;
            _searchBar.Changed -= OnFieldChanged;
        }

        private void OnElementClicked(int index)
        {
            // The index comes from the displayed names, which are the first entries of
            // _locationList in the same order.
            LocationSelected(_locationList[index]);
        }

        /// <summary>
        /// With results present, Enter selects the first one whatever the text is; only with an
        /// empty list is the text parsed as coordinates, and text matching no pattern does nothing.
        /// </summary>
        private void OnSearchSubmit(string input)
        {
            input = input.Trim();

            if (_locationList.Count > 0)
            {
                Logger.ZLogTrace($"Search Submitted! Sending first location in list");
                LocationSelected(_locationList[0]);
                return;
            }

            // If they hit enter, while already in coordinates mode
            // that means they are inputting them via keyboard, let's
            // process that instead of doing the search
            if (IsFourDigitUtmCoordinates(input))
            {
                CancelSearch();
                ParseShortHandMercator(input);
            }
            else if (IsDecimalCoordinates(input))
            {
                CancelSearch();
                ParseCoordinates(input);
            }
            else if (IsUtmCoordinates(input))
            {
                CancelSearch();
                ParseMercator(input);
            }
        }

        private void OnFieldChanged(string input)
        {
            input = input.Trim();

            // If the key input is a lat/long we shouldn't do a
            // search on it, we know what we can do
            if (IsFourDigitUtmCoordinates(input) || IsDecimalCoordinates(input) || IsUtmCoordinates(input))
                CancelSearch();
            else
                PerformSearch(input);
        }

        private void ParseMercator(string input)
        {
            // Expects zone, easting and northing in order; "36R 500000 3500000" gives zone "36R",
            // easting 500000, northing 3500000. Invariant culture keeps "." as the decimal
            // separator on any locale.
            var indices = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string zone = indices[0].Trim();
            var easting = double.Parse(indices[1].Trim(), CultureInfo.InvariantCulture);
            var northing = double.Parse(indices[2].Trim(), CultureInfo.InvariantCulture);

            GotoUtmCoordinates(zone, easting, northing);
        }

        private void ParseShortHandMercator(string input)
        {
            var indices = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var easting = double.Parse(indices[0].Trim(), CultureInfo.InvariantCulture);
            var northing = double.Parse(indices[1].Trim(), CultureInfo.InvariantCulture);

            // Shorthand input carries no zone, so this fixed zone is always used.
            GotoUtmCoordinates("36R", easting, northing);
        }

        private void GotoUtmCoordinates(string zone, double easting, double northing)
        {
            // CoordinateSharp flags impossible UTM values itself; those show the popup before any
            // conversion.
            var converter = new UniversalTransverseMercator(zone, easting, northing);

            // If it's out of bounds, show the eroor message rather than sending them to the location
            if (converter.Out_Of_Bounds)
            {
                OutOfBoundsPopup.Show();
                return;
            }

            var calc = UniversalTransverseMercator.ConvertUTMtoLatLong(converter, _loader);
            // The converted degrees still go through the latitude/longitude bounds check, at the
            // default zoom.
            GoToLocationCoords(calc.Latitude.DecimalDegree, calc.Longitude.DecimalDegree);
        }

        private void ParseCoordinates(string input)
        {
            string[] indices = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // First value is latitude, second longitude; "-33.9 18.4" moves to latitude -33.9,
            // longitude 18.4 at zoom 16.
            double lat = double.Parse(indices[0].Trim(), CultureInfo.InvariantCulture);
            double lon = double.Parse(indices[1].Trim(), CultureInfo.InvariantCulture);
            GoToLocationCoords(lat, lon);
        }

        private void LocationSelected(AbsorberMapExtensions.LocationWithNameAndZoom location)
        {
            Logger.ZLogTrace($"Location Selected: {location}");
            // Shows the chosen name in the field, drops focus and empties both lists before the
            // move.
            _searchBar!.SetSearchString(location.name);
            _searchBar.BlurField();
            _locationList.Clear();
            _searchBar.ClearSearchList();
            
            // A result without its own zoom keeps the map's current zoom level.
            GoToLocationCoords(location.location.Latitude, location.location.Longitude, location.zoom ?? ActiveMap.Current.GetZoomLevel());
        }

        /// <summary>
        /// Coordinate entry uses zoom 16 unless a caller passes another value.
        /// </summary>
        private void GoToLocationCoords(double lat, double lon, float zoomLevel = 16f)
        {
            if (Math.Abs(lat) > MaximalLatCoordinate || Math.Abs(lon) > MaximalLongCoordinate)
            {
                OutOfBoundsPopup.Show();
                return;
            }

            Logger.ZLogTrace($"Sending RPC to server for a smooth move to {lat}, {lon}, {zoomLevel}");
            ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(lat, lon, zoomLevel);
        }

        private void PerformSearch(string content)
        {
            // If it's the same search, then just do nothing
            if (content == _lastSearchText && _searchCancellationToken is { IsCancellationRequested: false })
            {
                Logger.ZLogTrace($"Search text matches previous search, doing nothing");
                return;
            }

            // Recorded before the length check, so a short text also counts as the last search.
            _lastSearchText = content;
            // Otherwise cancel any previous search requests
            _searchCancellationToken?.Cancel();
            _searchCancellationToken?.Dispose();
            // and create a new one for the latest request
            _searchCancellationToken = new CancellationTokenSource();
            
            // Don't try to display locations until they have typed more than the minimum key count
            if (content.Length <= MinimumKeyCount)
            {
                // A new token was still created above, so any earlier lookup in flight is
                // cancelled and its results will be discarded.
                _locationList.Clear();
                _searchBar!.ClearSearchList();
                return;
            }
            
            // Fire-and-forget; Search handles its own cancellation check and errors.
            Search(content, _searchCancellationToken.Token).Forget();
        }

        private async UniTask Search(string content, CancellationToken searchCancellationToken)
        {
            try
            {
                Logger.ZLogTrace($"SearchForAddress starting, looking for {content}");
                // A later keystroke or coordinate input cancels this token through PerformSearch
                // or CancelSearch.
                var locations = await ActiveMap.Current.SearchForAddress(content, cancellationToken: searchCancellationToken);

                // Even if the search completed, we don't use the results of it if we were cancelled, and it returns null
                if (searchCancellationToken.IsCancellationRequested || locations is not { } loc)
                    return;

                _locationList = loc;

                List<string> options = new List<string>();
                // E.g. 12 results show 8 names, while 3 results show all 3.
                var count = Math.Min(_locationList.Count, MaximalDisplayedOptions);
                Logger.ZLogTrace($"SearchForAddress completed: Updating search list to {count} options");
                for(var i = 0; i < count; i++)
                {
                    options.Add(_locationList[i].name);
                }

                _searchBar!.SetSearchList(options);
            }
            catch (Exception e)
            {
                // Any exception from the lookup is only logged; the dropdown keeps what it showed
                // before.
                Logger.ZLogError($"Search Failed {e}");
            }
        }

        private void CancelSearch()
        {
            Logger.ZLogTrace($"Cancelling search");
            _searchCancellationToken?.Cancel();
            _searchCancellationToken?.Dispose();
            // Nulling the source and clearing _lastSearchText below make the next PerformSearch
            // run even for the same text as before.
            _searchCancellationToken = null;
            /*
             * We're only going to cancel/reset the query and tossing
             * away the options, because we're cancelling, not clearing
             */
            _lastSearchText = string.Empty;
            _dropdownLocations.Clear();
            _locationList.Clear();
            _searchBar!.ClearSearchList();
        }

        private bool IsDecimalCoordinates(string input)
        {
            return Regex.IsMatch(input, DecimalCoordinates);
        }

        private bool IsUtmCoordinates(string input)
        {
            return Regex.IsMatch(input, UtmCoordinates);
        }

        private bool IsFourDigitUtmCoordinates(string input)
        {
            return Regex.IsMatch(input, FourDigitCoordinates);
        }

        public void Dispose()
        {
            // Detaches the submit and change handlers and cancels any search still in flight.
            _searchBar!.Submitted -= OnSearchSubmit;
            _searchBar.Changed -= OnFieldChanged;
            _searchCancellationToken?.Cancel();
            _searchCancellationToken?.Dispose();
            _searchCancellationToken = null;
        }

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        
        #region Logging

        /// <summary>
        /// Unity calls this at subsystem registration, before the first scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Lazy loading, we only recreate the logger if it was initialized, else we will refresh
            // the Lazy on first GET instead.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<AddressSearchController>());
            }
        }
        /// <summary>
        /// Static logger shared by all instances, created on first use of Logger.
        /// </summary>
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<AddressSearchController>());
        #endregion
    }
}
