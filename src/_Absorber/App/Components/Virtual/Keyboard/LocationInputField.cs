/*
 * A search field that turns typed text into map moves. Each text change is checked against three
 * coordinate patterns. Coordinate-like text cancels any address search. Other text of more than
 * two characters starts an address search after a one-frame delay, and its results fill the
 * dropdown and a parallel list of locations. On submit, decimal latitude/longitude, UTM with a
 * zone, or two bare numbers read as UTM in a fixed zone are parsed, and the map moves there with a
 * pin; other text takes the first search result. Choosing a dropdown entry moves the map without a
 * pin, and a second click within the threshold selects all text.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.App.Components.UI.Dropdown;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Popup;
using CoordinateSharp;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using ILogger = Microsoft.Extensions.Logging.ILogger;

#endregion

namespace _Absorber.App.Components.Virtual.Keyboard
{
    [AbsLog("")]
    public class LocationInputField : VirtualInputField
    {
        #region Serialized Fields

        /// <summary>
        /// Shows search results; its option list is kept index-aligned with _dropdownLocations.
        /// </summary>
        [SerializeField]
        private DropdownHandler _dropdown;

        /// <summary>
        /// Upper bound on results turned into options; with 8 results and a value of 5, only the
        /// first 5 are considered.
        /// </summary>
        [SerializeField]
        private int _maximalDisplayedOptions;

        /// <summary>
        /// Blueprint for the pin built by GoToLocationCoords when placePin is true.
        /// </summary>
        [SerializeField]
        private MapLocatableFactoryBlueprint _thumbtackBlueprint;

        /// <summary>
        /// Seconds after a click during which another click counts as a double click and selects
        /// all text.
        /// </summary>
        [SerializeField]
        private float _doubleClickThreshold;

        #endregion

        #region Fields

        /// <summary>
        /// Locations behind the current dropdown options, in the same order, so option i maps to
        /// entry i; empty when the dropdown shows only the no-results message.
        /// </summary>
        private readonly List<AbsorberMapExtensions.LocationWithNameAndZoom> _dropdownLocations =
            new();

        /// <summary>
        /// Image taken from the first design-time option and reused for every option Search builds.
        /// </summary>
        private Sprite _placeholderSprite;
        /// <summary>
        /// Cancels the running address search; replaced by each new search and cancelled by
        /// CancelSearch.
        /// </summary>
        private CancellationTokenSource _searchCancellationToken;
        private EagerLoad _loader;
        private bool _waitingForDoubleClick;
        private CancellationTokenSource _doubleClickToken;
        /// <summary>
        /// Text of the last search started, so an identical value is skipped; CancelSearch resets
        /// it so the same text can be searched again later.
        /// </summary>
        private string _lastSearchText = string.Empty;

        #endregion

        #region Regex

        /// <summary>
        /// Two signed decimal numbers separated by whitespace, read as latitude then longitude,
        /// e.g. "31.5 35.2"; bare integers such as "1234 5678" also match, which is why the
        /// four-digit check runs first.
        /// </summary>
        private const string DecimalCoordinates =
            @"^-?\d+(\.\d+)?\s+-?\d+(\.\d+)?$";

        /// <summary>
        /// Zone of two digits and a letter, optionally led by one more letter, then easting and
        /// northing, e.g. "36R 700000 3500000".
        /// </summary>
        private const string UTMCoordinates =
            @"^([c-hC-Hx-zX-Z]{1})?\d{2}[a-zA-Z]\s+\d+(\.\d+)?\s+\d+(\.\d+)?$";

        /// <summary>
        /// Two integers of at least four digits each, read as easting and northing with no zone.
        /// </summary>
        private const string fourDigitCoordinates = @"^\s*\d{4,}\s+\d{4,}\s*$";

        #endregion

        private const int MinimumKeyCount = 2;
        private const int MaximalLatCoordinate = 85;
        private const int MaximalLongCoordinate = 180;
        private const string NoResultsFoundText = "No results found";

        private IPopupData OutOfBoundsPopup => LazyPopInfo.Value;

        #region Lifecycle

        protected override void Awake()
        {
            base.Awake();

            // Turns off CoordinateSharp's eager computation of extra data, so the UTM conversion
            // computes less.
            _loader = new EagerLoad(false)
            {
                Extensions = new EagerLoad_Extensions(false)
            };

            // if we have any options cache the sprite
            if (_dropdown != null)
            {
                // Read before ClearOptions below, which would otherwise discard the sprite.
                if (_dropdown.options is { Count: > 0 })
                    _placeholderSprite = _dropdown.options[0].image;
            }

            _dropdown.ClearOptions();

            onValueChanged.AddListener(CheckSearch);
            // A dropdown selection goes through the click logic with a null event, so it counts
            // toward double-click detection but skips the base click handling.
            _dropdown.DropdownSelect.AddListener(() => OnPointerClick(null));

            // Kept hidden until a search shows results.
            _dropdown.gameObject.SetActive(false);
            _dropdown.OnToggleOptionSelected += ToggleOptionSelected;
            OnVirtualSubmit.AddListener(ParseLocation);
        }

        protected override void OnDestroy()
        {
            if (!Application.isPlaying)
                return;

            onValueChanged.RemoveListener(CheckSearch);
            _dropdown.OptionSelected -= OptionSelected;
            _dropdown.OnToggleOptionSelected -= ToggleOptionSelected;

            OnVirtualSubmit.RemoveListener(ParseLocation);

            base.OnDestroy();
        }

        #endregion

        #region API

        /// <summary>
        /// Checks the range, optionally places a pin, then asks the server to move the map
        /// smoothly; the pin name comes from the current field text, e.g. input "31.5 35.2" gives a
        /// pin named "31.5 35.2 thumbtack".
        /// </summary>
        public void GoToLocationCoords(
            double lat,
            double lon,
            bool placePin = true,
            float zoomLevel = 16)
        {
            // Latitude is limited to 85 rather than 90; lat 86 or lon -181 shows the warning popup
            // and nothing moves.
            if (Math.Abs(lat) > MaximalLatCoordinate ||
                Math.Abs(lon) > MaximalLongCoordinate)
            {
                OutOfBoundsPopup.Show();
                return;
            }

            var location = new Location
            {
                Latitude = lat,
                Longitude = lon
            };

            var mapLocatableProperties = new MapLocatableProperties();
            mapLocatableProperties.UpdateValueOfProperty(
                new MapLocatableNameProperty { Name = text });

            if (placePin)
            {
                AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance
                    .BuildLocatable(_thumbtackBlueprint, location, text + " thumbtack",
                        mapLocatableProperties.Properties);
            }

            ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(
                lat,
                lon,
                zoomLevel);
        }

        #endregion

        #region Virtual Input Field

        /// <summary>
        /// The first click arms a timed wait; a click while that wait is armed selects all text
        /// instead.
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            if (eventData is not null)
                base.OnPointerClick(eventData);

            if (_waitingForDoubleClick)
            {
                _waitingForDoubleClick = false;
                SelectAllExternal().Forget();
            }
            else
            {
                // Cancels the previous wait so only the newest one can clear the flag.
                _doubleClickToken?.Cancel();
                _doubleClickToken = new CancellationTokenSource();
                WaitForDoubleClick(_doubleClickToken.Token).Forget();
            }
        }

        #endregion

        public void ParseAndGoTo() => ParseLocation(text);

        private void OnEnter(InputActionPhase phase)
        {
            if (phase != InputActionPhase.Performed)
                return;

            ParseAndGoTo();
        }

        #region Inputs

        /// <summary>
        /// Runs on every text change; coordinate-like text stops any search because it is handled
        /// on submit, and other text goes to PerformSearch, which is not awaited.
        /// </summary>
        private void CheckSearch(string input)
        {
            input = input.Trim();

            if (IsFourDigitUtmCoordinates(input) || IsDecimalCoordinates(input) ||
                IsUtmCoordinates(input))
            {
                CancelSearch();
            }
            else
            {
                PerformSearch(input);
            }
        }

        /// <summary>
        /// The four-digit check comes before the decimal check because input like "700000 3500000"
        /// matches both; "12 34" has too few digits and is read as latitude 12, longitude 34.
        /// </summary>
        private void ParseLocation(string input)
        {
            input = input.Trim();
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
            else
            {
                if (_dropdownLocations.Count > 0)
                {
                    // Read into a local before text is assigned, because assigning text raises
                    // onValueChanged and starts a search that clears _dropdownLocations; the
                    // CancelSearch below stops that search.
                    AbsorberMapExtensions.LocationWithNameAndZoom selectedLocation =
                        _dropdownLocations[0];
                    text = selectedLocation.name;
                    LocationSelected(selectedLocation);
                }

                CancelSearch();
            }
        }

        /// <summary>
        /// parts[0] is the zone such as "36R", parts[1] the easting and parts[2] the northing;
        /// invariant culture keeps '.' as the decimal separator whatever the system locale.
        /// </summary>
        private void ParseMercator(string input)
        {
            var parts = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            // Extract the zone and northing/easting components from the input
            var zone = parts[0].Trim();
            var easting = double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);
            var northing = double.Parse(parts[2].Trim(), CultureInfo.InvariantCulture);

            GotoUTMCoordinates(zone, easting, northing);
        }

        /// <summary>
        /// Bare easting and northing are placed in zone "36R"; e.g. "700000 3500000" becomes
        /// GotoUTMCoordinates("36R", 700000, 3500000).
        /// </summary>
        private void ParseShortHandMercator(string input)
        {
            var parts = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            // Extract the northing/easting components from the input
            var easting = double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
            var northing = double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);

            GotoUTMCoordinates("36R", easting, northing);
        }

        /// <summary>
        /// Out-of-bounds UTM values show the warning without converting; converted positions still
        /// pass the latitude and longitude limits of GoToLocationCoords and get a pin at zoom 16.
        /// </summary>
        private void GotoUTMCoordinates(string zone, double easting, double northing)
        {
            var utm = new UniversalTransverseMercator(zone, easting, northing);
            if (utm.Out_Of_Bounds)
            {
                OutOfBoundsPopup.Show();
                return;
            }

            var converted = UniversalTransverseMercator.ConvertUTMtoLatLong(utm, _loader);
            GoToLocationCoords(converted.Latitude.DecimalDegree,
                converted.Longitude.DecimalDegree);
        }

        private void ParseCoordinates(string input)
        {
            var parts = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            // Extract the latitude and longitude components from the input
            double latitude = double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
            double longitude = double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);

            GoToLocationCoords(latitude, longitude);
        }

        /// <summary>
        /// Moves the map without a pin, using the result's zoom when it has one and the map's
        /// current zoom otherwise.
        /// </summary>
        private void LocationSelected(
            AbsorberMapExtensions.LocationWithNameAndZoom location)
        {
            _dropdown.Hide();

            GoToLocationCoords(location.location.Latitude, location.location.Longitude,
                false, location.zoom ?? ActiveMap.Current.GetZoomLevel());
        }

        private void ToggleOptionSelected(int index, bool state) => OptionSelected(index);

        /// <summary>
        /// An index of -1 means no explicit choice and takes the first entry; with results, the
        /// text is set without notification so CheckSearch does not start a new search for the
        /// chosen name.
        /// </summary>
        private void OptionSelected(int index)
        {
            bool hasResults = _dropdownLocations.Count > 0;

            AbsorberMapExtensions.LocationWithNameAndZoom selectedLocation = hasResults
                ? index == -1 ? _dropdownLocations[0] : _dropdownLocations[index]
                : default;

            TMP_Dropdown.OptionData option = index == -1
                ? _dropdown.options[0]
                : _dropdown.options[index];

            if (_openKeyboardEvent)
                VirtualKeyboard.Instance.UpdateKeyboardInputField(
                    option.text);

            if (!hasResults)
            {
                _dropdown.Hide();
                return;
            }

            SetTextWithoutNotify(option.text);
            ForceLabelUpdate();

            LocationSelected(selectedLocation);
        }

        /// <summary>
        /// The result list is cleared too, so a later submit cannot pick a stale result.
        /// </summary>
        private void CancelSearch()
        {
            _searchCancellationToken?.Cancel();
            _lastSearchText = string.Empty;

            if (_dropdown.IsExpanded)
            {
                _dropdown.Hide();
                _dropdown.ClearOptions();
            }

            _dropdownLocations.Clear();
        }

        /// <summary>
        /// Skips a repeat of the last text, cancels the previous search and starts a new one;
        /// cancellation is attached and suppressed so a superseded search ends without an
        /// exception.
        /// </summary>
        private async UniTaskVoid PerformSearch(string content)
        {
            if (content == _lastSearchText)
                return;

            _lastSearchText = content;

            _searchCancellationToken?.Cancel();
            _searchCancellationToken = new CancellationTokenSource();

            await Search(content, _searchCancellationToken.Token)
                .AttachExternalCancellation(_searchCancellationToken.Token)
                .SuppressCancellationThrow();
        }

        /// <summary>
        /// Resets the dropdown at once, then waits a frame so a newer keystroke can cancel this
        /// search before any request is made.
        /// </summary>
        private async UniTask Search(string content,
            CancellationToken searchCancellationToken)
        {
            // hide options drop down
            _dropdown.gameObject.SetActive(false);
            _dropdown.ClearOptions();
            _dropdownLocations.Clear();
            _dropdown.SetValueWithoutNotify(-1);

            await UniTask.DelayFrame(1, cancellationToken: searchCancellationToken);

            if (searchCancellationToken.IsCancellationRequested)
                return;

            // Text of two characters or fewer never queries; "ab" stops here with the dropdown
            // hidden.
            if (content.Length <= 2)
                return;

            try
            {
                _dropdown.gameObject.SetActive(true);

                List<AbsorberMapExtensions.LocationWithNameAndZoom>
                    directionLocationResults =
                        await ActiveMap.Current
                            .SearchForAddress(content,
                                cancellationToken: searchCancellationToken);

                // A newer search may have started during the await; returning here keeps its
                // results from being overwritten.
                if (searchCancellationToken.IsCancellationRequested)
                    return;

                // Ensure we have a valid set of options
                List<TMP_Dropdown.OptionData> dropDownOptionDatas =
                    new List<TMP_Dropdown.OptionData>();

                // With no results, the message option is added but _dropdownLocations stays empty,
                // which OptionSelected treats as nothing to select.
                if (directionLocationResults.Count < 1)
                {
                    // no results, show a message instead
                    dropDownOptionDatas.Add(new TMP_Dropdown.OptionData(
                        NoResultsFoundText, _placeholderSprite, Color.white));
                }
                else
                {
                    int optionCount = Math.Min(directionLocationResults.Count,
                        _maximalDisplayedOptions);
                    for (int i = 0; i < optionCount; i++)
                    {
                        // Results without a location are left out of both lists, keeping them
                        // index-aligned; of 5 considered with one null, 4 options appear.
                        if (directionLocationResults[i].location != null)
                        {
                            dropDownOptionDatas.Add(new TMP_Dropdown.OptionData(
                                directionLocationResults[i].name, _placeholderSprite,
                                Color.white));
                            _dropdownLocations.Add(
                                directionLocationResults[i]);
                        }
                    }
                }

                _dropdown.AddOptions(dropDownOptionDatas);
                _dropdown.Show();

                // After a frame, Select gives the input field focus again while the dropdown stays
                // open.
                await UniTask.DelayFrame(1, cancellationToken: searchCancellationToken);
                Select();
            }
            catch (Exception e)
            {
                // Any exception thrown in this block is logged and not rethrown.
                Logger.Error(this, $"Search Failed {e}");
            }
        }

        /// <summary>
        /// After two frames, sets the selection to span the whole text and reactivates the field.
        /// </summary>
        private async UniTaskVoid SelectAllExternal()
        {
            await UniTask.DelayFrame(2);
            OnDeselect(null);
            selectionStringAnchorPosition = 0;
            selectionStringFocusPosition = text.Length;
            ActivateInputField();
        }

        /// <summary>
        /// Holds the flag for _doubleClickThreshold seconds; a newer click cancels this wait and
        /// leaves the flag to the newer wait.
        /// </summary>
        private async UniTaskVoid WaitForDoubleClick(CancellationToken token)
        {
            _waitingForDoubleClick = true;
            await UniTask.WaitForSeconds(_doubleClickThreshold, false,
                PlayerLoopTiming.Update, token);
            if (!token.IsCancellationRequested)
                _waitingForDoubleClick = false;
        }

        private bool IsDecimalCoordinates(string input)
        {
            return Regex.IsMatch(input, DecimalCoordinates);
        }

        private bool IsUtmCoordinates(string input)
        {
            return Regex.IsMatch(input, UTMCoordinates);
        }

        private bool IsFourDigitUtmCoordinates(string input)
        {
            return Regex.IsMatch(input, fourDigitCoordinates);
        }

        #endregion

        #region Logger

        /// <summary>
        /// Resolved from _loggerLazy, which the static hook below may replace.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // if this code is running and _loggerLazy has been initialized then we reload domain
            // re-initialize _loggerLazy for next play mode reload
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LocationInputField>());
            }
        }

        #endregion

        #region Statics

        /// <summary>
        /// Created on first access and reused, so every out-of-bounds case shows the same short
        /// error popup.
        /// </summary>
        private static readonly Lazy<IPopupData> LazyPopInfo =
            new(() => new MessagePopup().SetContent(Locale_Warnings.CoordinatesOutOfBounds)
                .SetMessageType(PopupMessageType.Error)
                .SetDuration(PopupDuration.Short));

        private static Lazy<ILogger> _loggerLazy =
            new(() => ZLog.GetLogger<LocationInputField>());

        #endregion
    }
}
