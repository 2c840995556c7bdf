using System;
using System.Linq;
using System.Threading;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Components.Field.CompositeFields.SymbolComposite;
using _Absorber.AppUI.Components.Property.UserPreference;
using _Absorber.AppUI.Controllers.Popup.MenuPopup;
using _Absorber.AppUI.Views;
using _Absorber.App.Components.Absorber.Model.Components.FieldOfView;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;
using Plugins.Doozy.Runtime.SignalUtility;
using Doozy.Runtime.Signals;
using Ulink.Runtime;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.UIBuilder.Popups
{
    [AbsLog]
    public partial class AssetMenuBuilder : MonoBehaviour
    {
        private readonly SignalProcessor<StreamId.Popup, NetworkLocation?> _createProcessor = new SignalProcessor<StreamId.Popup, NetworkLocation?>(StreamId.Popup.MapLocatableSelectPopup);
        private readonly SignalProcessor<StreamId.Popup, UniversalMapLocatable> _editProcessor = new SignalProcessor<StreamId.Popup, UniversalMapLocatable>(StreamId.Popup.MapLocatableEditor);
        private MapLocatableSaveState? _originalState;
        private AssetCreationMenuController _menuController;
        private AssetCreationMenuElement _menuVisuals;
        private bool _isMenuOpen;
        private IPopupData _currentPopup;
        private MenuType _menuType;
        private UniversalMapLocatable _targetLocatable;
        private CancellationTokenSource _movementSource;

        private enum MenuType
        {
            Edit, Create
        }

        public void Start()
        {
            // Handlers are added here and removed in OnDestroy, so signals stop reaching this
            // component once it is destroyed.
            _createProcessor.DataReceived += CreateMapLocatableStreamOnDataReceived;
            _editProcessor.DataReceived += EditMapLocatableOnDataReceived;
        }

        public void OnDestroy()
        {
            _createProcessor.DataReceived -= CreateMapLocatableStreamOnDataReceived;
            _editProcessor.DataReceived -= EditMapLocatableOnDataReceived;
        }
        
        public void DebugOpenHere()
        {
            var mapCenter = ActiveMap.Current.GetMapCenterLatLong().ToNetworkLocation();
            CreateMapLocatableStreamOnDataReceived(mapCenter);
        }

        private void CreateMapLocatableStreamOnDataReceived(NetworkLocation? location)
        {
            // Only one menu may be open at a time; later create or edit requests are dropped until
            // the menu closes.
            if (_isMenuOpen)
                return;

            _isMenuOpen = true;
            _menuType = MenuType.Create;
            OpenAssetMenu(location);
        }

        private void EditMapLocatableOnDataReceived(UniversalMapLocatable locatable)
        {
            // Field-of-view camera assets and groupings are never opened for editing.
            if (locatable.baseBlueprint.components.Any(x => x is FieldOfViewCameraComponent))
                return;
            // if the locatable is a group, don't allow editing
            if (locatable is LocatableGrouping)
                return;
            
            if (_isMenuOpen)
                return;

            _isMenuOpen = true;
            _menuType = MenuType.Edit;
            _targetLocatable = locatable;

            // The snapshot supplies both the starting location and the values restored on cancel.
            var state = locatable.GetSaveState(true);
            OpenAssetMenu(state.locatableInfo, state);
        }

        /// <summary>
        /// Opens the current asset menu.
        /// </summary>
        /// <param name="location">The location of the asset.</param>
        /// <param name="valuesToLoad">The values to load as an initial pass</param>
        private void OpenAssetMenu(NetworkLocation? location, MapLocatableSaveState? valuesToLoad = null)
        {
            // A request with no location opens nothing and releases the open flag taken by the
            // caller.
            if (!location.HasValue)
            {
                _isMenuOpen = false;
                return;
            }

            _menuVisuals = new AssetCreationMenuElement();
            _menuController = new AssetCreationMenuController();
            _menuController.Initialize(_menuVisuals);
            _menuVisuals.userData = _menuController;
            
            _menuController.Location = location.Value;

            if (valuesToLoad != null)
            {
                _originalState = valuesToLoad.Value;
                LoadMapLocatableState(valuesToLoad.Value);
            }
            else // we are creating a new one, load in the user preferences
            {
                var symbol = _menuController.Symbol;
                // New assets start with the affiliation saved in user preferences, or 3 when none
                // is stored.
                symbol.Affiliation =
                    (SymbolStandardIdentity)UserPreferenceInts.Instance.GetPreference(
                        UserPreferenceIntKey.AssetAffiliation, 3);
                _menuController.Symbol = symbol;
            }
                
            _currentPopup = (new ElementPopup(_menuVisuals, _menuController)).SetPosition(PopupPosition.RightCentered);
            
            _menuController.CancelLocatable += RevertMenuState;
            _menuController.CreateLocatable += FinalizeMenuState;
            _menuController.LocationUpdated += LocatableLocationUpdated;
            
            // A previous follow loop may still be running from an earlier open; cancel and dispose
            // it before starting another so two loops never write to the same controller. The new
            // source is linked to the destroy token, so the loop also ends when this component is
            // destroyed.
            _movementSource?.Cancel();
            _movementSource?.Dispose();
            _movementSource = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            UpdateLocationAsync(_movementSource.Token).Forget();
            
            _currentPopup.Show();
        }

        /// <summary>
        /// Finalizes the menu state by creating or updating map locatables based on the current selection.
        /// </summary>
        private void FinalizeMenuState()
        {
            var current = GetMapLocatableCreationArguments();
            // Without a usable blueprint there is nothing to save, so the menu just closes.
            if (current == null)
            {
                ClearMenuVisuals();
                return;
            }

            FinalizeMenu(current.Value);
        }

        /// <summary>
        /// Reverts the menu state to its original value.
        /// </summary>
        private void RevertMenuState()
        {
            // Cancelling an edit rewrites the asset with the state captured at open, undoing any
            // live teleports made while the menu was open. Cancelling a create has no original
            // state and only closes the menu.
            if (_originalState != null)
            {
                FinalizeMenu(_originalState.Value);
                return;
            }

            ClearMenuVisuals();
        }

        /// <summary>
        /// Finalizes the menu state based on the current menu type, either creating a new map locatable or updating an existing one.
        /// Then clears the menu visuals.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when the menu type is invalid.</exception>
        private void FinalizeMenu(MapLocatableSaveState state)
        {
            switch (_menuType)
            {
                case MenuType.Edit:
                    UpdateMapLocatable(state);
                    break;
                case MenuType.Create:
                    CreateNewMapLocatable(state);
                    break;
                default:
                    // Only reachable if the menu type holds a value outside the enum.
                    throw new ArgumentOutOfRangeException();
            }

            // Runs after both create and update, so the menu always closes once a state has been
            // applied.
            ClearMenuVisuals();
        }

        /// <summary>
        /// Creates a new map locatable based on the provided configuration.
        /// </summary>
        private void CreateNewMapLocatable(MapLocatableSaveState state)
        {
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance
                .BuildLocatable(state, null);
        }

        /// <summary>
        /// Updates a map locatable with the given configuration.
        /// </summary>
        private void UpdateMapLocatable(MapLocatableSaveState state)
        {
            if (_targetLocatable == null)
                return;

            // Check if the blueprint is the same; if not, discard the old locatable and create a new one.
            if (state.blueprintGuid == _targetLocatable.baseBlueprint.BlueprintIdentifier.guid)
            {
                _targetLocatable.LocatableProperties.UpdateProperties(state.properties,
                    true, false);

                _targetLocatable.UpdateLocationOnMap(state.locatableInfo);
            }
            else
            {
                MapLocatableManager.Instance.DestroyMapLocatable(_targetLocatable);
                CreateNewMapLocatable(state);
            }
        }
        
        /// <summary>
        /// Handles the updated location of a locatable. If there's an active locatable with a network bridge,
        /// the locatable is teleported to the new location.
        /// </summary>
        /// <param name="location">The updated network location.</param>
        private void LocatableLocationUpdated(NetworkLocation location)
        {
            // Only an edited asset that is networked is moved live; while creating there is no
            // target, so location changes just stay in the menu until saving.
            if (_targetLocatable == null || !_targetLocatable.HasNetworkBridge)
                return;
            _targetLocatable.NetworkBridge.TeleportMapLocatable((Location)location);
        }

        /// <summary>
        /// Clears the menu visuals and resets the menu state.
        /// </summary>
        private void ClearMenuVisuals()
        {
            // Stopping the follow loop first keeps it from writing into a controller that is about
            // to be unbound.
            _movementSource?.Cancel();
            _movementSource?.Dispose();
            _movementSource = null;
            
            _currentPopup?.Close();
            _isMenuOpen = false;
            _menuController?.Unbind();
            _menuController = null;
            _currentPopup = null;
            _menuVisuals = null;
            // Clearing the original state and target ensures the next open starts fresh and cannot
            // revert or update a previous asset.
            _originalState = null;
            _targetLocatable = null;
        }

        private MapLocatableSaveState? GetMapLocatableCreationArguments()
        {
            MapLocatableFactoryBlueprint blueprint = null;
            if (_menuController == null)
                return null;

            // Determine blueprint from current asset selection if available, else from target locatable.
            if (_menuController.CurrentSelection != null)
            {
                blueprint = _menuController.CurrentSelection.GetBlueprint();
            }
            else if (_targetLocatable != null)
            {
                blueprint = _targetLocatable.baseBlueprint;
            }
            else
            {
                return null;
            }

            if (blueprint == null)
            {
                Logger.Warning(this, $"Null blueprint on current asset selection?!?!");
                return null;
            }

            var locatableName = _menuController.LocatableName;
            // An empty name falls back to the blueprint name, so the saved label is never empty.
            var labelDisplayName = string.IsNullOrEmpty(locatableName) ? blueprint.BlueprintName : locatableName;

            var properties = new MapLocatablePropertiesSerialized();
            properties.UpdateValueOfProperty(new MapLocatableIdentificationProperty()
            {
                IdentificationCode = _menuController.Symbol.ApplyUIValue(blueprint.symbolIdentificationCode)
            });
            properties.UpdateValueOfProperty(new MapLocatableDescriptionProperty()
            {
                Description = _menuController.Description
            });
            properties.UpdateValueOfProperty(new MapLocatableNameProperty()
            {
                Name = labelDisplayName
            });

            // The video property is added only when a URL is given; an empty URL adds nothing.
            if (!string.IsNullOrEmpty(_menuController.VideoUrl))
            {
                var videoProperty = new MapLocatableVideoStreamProperty()
                {
                    VideoUrl = _menuController.VideoUrl
                };

                properties.UpdateValueOfProperty(videoProperty);
            }
            
            // Modify the existing save state if available; otherwise, create a new one.
            if (_originalState != null)
            {
                // Starting from the original state keeps fields the menu does not edit, such as
                // the instance id and render rotation, so an in-place update keeps the same asset
                // identity.
                var modifiedState = _originalState.Value;
                modifiedState.locatableName = labelDisplayName;
                modifiedState.locatableInfo = _menuController.Location;
                modifiedState.properties = properties;
                modifiedState.blueprintGuid = blueprint.BlueprintIdentifier.guid;
                modifiedState.blueprintName = blueprint.BlueprintName;
                return modifiedState;
            }

            return new MapLocatableSaveState()
            {
                locatableName = labelDisplayName,
                locatableInfo = _menuController.Location,
                blueprintGuid = blueprint.BlueprintIdentifier.guid,
                blueprintName = blueprint.BlueprintName,
                localRenderRot = default,
                instanceGuid = 0,
                properties = properties
            };
        }
        
        private async UniTask UpdateLocationAsync(CancellationToken token)
        {
            // Runs only while an existing networked asset is being edited; a new or unnetworked
            // asset is not followed, so the loop exits on its first check and the typed location
            // stays as set. Each frame the menu location is overwritten with the asset's live map
            // coordinates, so edits follow the asset if it moves.
            while (!token.IsCancellationRequested && _menuController != null && _targetLocatable != null
                   && _targetLocatable.HasNetworkBridge)
            {
                _menuController.Location = _targetLocatable.MapCoords;
                await UniTask.NextFrame(token);
            }
        }
        
        /// <summary>
        /// Logger instance used for logging messages and errors.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;
        
        // This entry point is called at subsystem registration to reinitialize the logger.
        // Since this class caches the logger instance in a static field,
        // it must be reset here to ensure consistent behavior.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // The logger is only replaced if it was already created, so a fresh play session never
            // reuses one from an earlier session.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AssetMenuBuilder>());
            }
        }
        
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AssetMenuBuilder>());
    }
}
