/*
 * Shows the shared list of favorite map locations as selectable cards and lets the user add,
 * override and delete entries. On start it waits until the networked favorites manager is
 * initialized and spawned, builds one card per stored location in alphabetical order, and then
 * follows the manager's list changes. Selecting a card asks the server to move the map there and
 * enables the delete button. Saving stores the current map center and zoom under the typed name,
 * with a confirmation before an existing entry is replaced. Deletion goes through a yes/no warning
 * popup, and only one such popup is kept at a time.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Comparer;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Testing;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.Network.FavoritePlaces;
using _Absorber.Infrastructure.Managers.Network.Maps;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.App.Components.UI.Menu.Populator;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ActiveTerrainMap = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap;

namespace _Absorber.App.Components.UI.Menu.Favorites
{
    [AbsLog("Developer/Mixed Reality/Components/UI/Menu/FavoritePlacesMenu",
        documentationUrl: "https://wiki.example/mixed-reality/components#locationfavoritesmenu")]
    public partial class FavoritePlacesMenu : SerializedMonoBehaviour
    {
        [SerializeField] private GameObject favoritePrefab = null!;
        [SerializeField] private TMP_InputField favoriteName = null!;
        [SerializeField] private GameObject favoriteNameContainer = null!;
        [SerializeField] private GameObject contentContainer = null!;
        [OdinSerialize] private IGenericButton addFavorite = null!;
        [OdinSerialize] private IGenericButton saveFavorite = null!;
        [OdinSerialize] private IGenericButton deleteFavorite = null!;
        [SerializeField] private ContentPopulator contentPopulator = null!;
        
        /// <summary>
        /// One comparer orders both the initial card list and the populator's later inserts, so
        /// cards stay alphabetical.
        /// </summary>
        private readonly IComparer<string> _comparer = new AlphabeticalComparer();
        /// <summary>
        /// The delete confirmation currently shown, if any. It is kept so a second delete press or
        /// a new card selection can see it or close it.
        /// </summary>
        private IPopupData? _deleteLocationPopup;

        private NamedLocation? _selectedLocation = null;

        /// <summary>
        /// Setting the selection also enables or disables the delete button and writes the location
        /// into the name field. For null, the Nullable's ToString gives an empty string, which
        /// clears the field.
        /// </summary>
        private NamedLocation? SelectedLocation
        {
            get => _selectedLocation;
            set
            {
                _selectedLocation = value;
                if (value != null)
                {
                    deleteFavorite.Enable();
                }
                else
                {
                    deleteFavorite.Disable();
                }

                favoriteName.text = _selectedLocation.ToString();
            }
        }

        /// <summary>
        /// async void lets Awake start the wait without blocking, and the destroy token cancels the
        /// waits if the object goes away first.
        /// </summary>
        private async void Awake()
        {
            await InitializeFavorites();
        }

        private void OnEnable()
        {
            // Button handlers are attached only while the menu is enabled and are removed again in
            // OnDisable.
            saveFavorite.OnButtonClick += AddNewFavoriteLocation;
            deleteFavorite.OnButtonClick += DeleteFavoriteLocation;
            addFavorite.OnButtonClick += OnGoToAddFavorite;
        }

        private void OnDisable()
        {
            saveFavorite.OnButtonClick -= AddNewFavoriteLocation;
            deleteFavorite.OnButtonClick -= DeleteFavoriteLocation;
            addFavorite.OnButtonClick -= OnGoToAddFavorite;
        }

        private async UniTask InitializeFavorites()
        {
            // Headless instances have no UI to fill, and an object already being destroyed must
            // not start waiting.
            if (PlatformUtils.IsRunningHeadless || destroyCancellationToken.IsCancellationRequested)
            {
                return;
            }

            // The manager must be initialized and spawned on the network before its list is read.
            // The extra frame gives it one more update before the cards are built.
            await UniTask.WaitUntil(() => FavoritePlacesManager.Initialized,
                cancellationToken: destroyCancellationToken);
            await UniTask.WaitUntil(() => FavoritePlacesManager.Instance.IsSpawned,
                cancellationToken: destroyCancellationToken);
            await UniTask.NextFrame(cancellationToken: destroyCancellationToken);

            InitializeFavoritePlaces();

            // Subscribing only after the initial build means later changes arrive as updates
            // instead of mixing into the first fill.
            FavoritePlacesManager.Instance.OnListChanged += OnSharedLocationUpdated;
        }

        private void OnDestroy()
        {
            FavoritePlacesManager.Instance.OnListChanged -= OnSharedLocationUpdated;
        }

        #region EventCallbacks

        private void AddNewFavoriteLocation(bool state)
        {
            // A blank or whitespace-only name is ignored without feedback.
            if (string.IsNullOrWhiteSpace(favoriteName.text))
            {
                return;
            }

            // The favorite records where the map is centered and zoomed right now, not where the
            // selected card points.
            var centeredPosition = ActiveTerrainMap.Current.GetMapCenterLatLong();
            var zoom = ActiveTerrainMap.Current.GetZoomLevel();
            NamedLocation location = new NamedLocation()
            {
                Name = favoriteName.text,
                Latitude = centeredPosition.Latitude,
                Longitude = centeredPosition.Longitude,
                Zoom = zoom
            };
            AddFavoriteLocation(location);
        }

        private void DeleteFavoriteLocation(bool state)
        {
            if (SelectedLocation == null)
            {
                return;
            }

            // A second press while the confirmation is open does nothing, so at most one delete
            // popup exists.
            if (_deleteLocationPopup?.IsShowing ?? false)
            {
                return;
            }


            // The OK action reads SelectedLocation when OK is pressed. Selecting another card
            // first closes this popup, so it can't delete a different entry than the one named.
            _deleteLocationPopup = new MessagePopup()
                .SetContent(Locale_Warnings.DeleteValue.WithArguments(
                    SelectedLocation.Value.Name.ToString()))
                .PerformOnOk(() => DeleteFavoriteLocation(SelectedLocation.Value))
                .SetYesNoButtons()
                .SetMessageType(PopupMessageType.Warning);

            _deleteLocationPopup.Show();
        }
        
        private void OnGoToAddFavorite(bool state)
        {
            // Prefills the name field with the selected location's name, or clears it when nothing
            // is selected.
            favoriteName.text = SelectedLocation.HasValue ? SelectedLocation.Value.Name.ToString() : string.Empty;
        }

        #endregion

        private void InitializeFavoritePlaces()
        {
            // Reads the manager as a sequence of NamedLocation entries. One card is created per
            // entry, and the populator is refreshed once more after all are added.
            var items = FavoritePlacesManager.Instance.OrderBy(location => location.Name.ToString(), _comparer)
                .ToList();
            foreach (var location in items)
            {
                CreateCard(location);
            }

            contentPopulator.Refresh().Forget();
        }

        private void AddFavoriteLocation(NamedLocation location)
        {
            // An entry the manager already contains is not replaced silently. The popup's OK runs
            // the override, and Cancel leaves the list unchanged.
            if (FavoritePlacesManager.Instance.Contains(location))
            {
                new MessagePopup()
                    .SetContent(Locale_Warnings.OverrideValue.WithArguments(location.Name.ToString()))
                    .PerformOnOk(() => OverrideFavoriteLocation(location))
                    .SetCancelButton()
                    .SetMessageType(PopupMessageType.Warning)
                    .Show();
                return;
            }

            CreateFavoriteLocation(location);
        }

        private void OverrideFavoriteLocation(NamedLocation location)
        {
            // Removes the existing entry before adding so the new values replace it, then clears
            // the selection, which also disables the delete button.
            if (FavoritePlacesManager.Instance.Contains(location))
            {
                FavoritePlacesManager.Instance.Remove(location);
            }

            CreateFavoriteLocation(location);
            SelectedLocation = null;
        }

        private void DeleteFavoriteLocation(NamedLocation location)
        {
            if (!FavoritePlacesManager.Instance.Contains(location))
            {
                return;
            }

            // Contains was already checked, so a false Remove here means the manager did not
            // remove it. That case is logged, and the sound plays only on success.
            if (!FavoritePlacesManager.Instance.Remove(location))
            {
                Logger.Warning(this, $"Failed to remove location: {location}");
            }
            else
            {
                // Can also play the error sound but I think this sounds better
                StaticAudioClipLookup.PlayClip(AudioClipType.UI_MouseOverCannot);
            }

            // The selection is cleared whether or not the removal worked.
            SelectedLocation = null;
        }

        private void CreateFavoriteLocation(NamedLocation location)
        {
            // After storing, the name entry panel is hidden and the list shown again, and the
            // typed name is cleared for the next entry.
            FavoritePlacesManager.Instance.AddOrOverride(location);

            favoriteNameContainer.SetActive(false);
            contentContainer.SetActive(true);

            favoriteName.text = string.Empty;
        }

        private void CreateCard(NamedLocation location)
        {
            // Builds a pressable card labeled with the location name from the prefab's button
            // component, and adds it through the populator with the shared comparer.
            ContentItemCreationArguments args = new ContentItemCreationArguments(
                favoritePrefab.GetComponent<IGenericButton>(),
                location.Name.ToString(),
                Pressable: true, OnPressed: state =>
                {
                    // A press with state true selects this card's location, and false clears the
                    // selection. Either way any open delete popup is closed, since it belonged to
                    // the old selection.
                    SelectedLocation = state ? location : null;
                    _deleteLocationPopup?.Close();
                    _deleteLocationPopup = null;
                    
                    if (SelectedLocation != null)
                    {
                        // The map move is requested from the server by RPC with the location's
                        // latitude, longitude and zoom, rather than applied locally.
                        ActiveTerrainMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(SelectedLocation.Value.Latitude, SelectedLocation.Value.Longitude, SelectedLocation.Value.Zoom);
                    }
                },
                Comparer: _comparer);
            contentPopulator.AddItem(args, out _);
            contentPopulator.Refresh().Forget();
        }

        private void RemoveCard(NamedLocation location)
        {
            // Cards are keyed by location name, the same label they were created with.
            contentPopulator.Remove(location.Name.ToString());
        }

        private bool ValidateButtonPrefab(GameObject prefab)
        {
            // GetComponentInChildren also searches the prefab root itself.
            return prefab != null && prefab.GetComponentInChildren<IGenericButton>() != null;
        }
    }
}
