/*
 * Runs a popup editor for map locatables that carry a field-of-view camera component, opened by
 * two Doozy signal streams, one for creating and one for editing. A request records the camera and
 * its save state, builds a controller and visual element, and shows them as a popup. A per-frame
 * loop then copies the camera's yaw and map position into the menu. Edit updates and finalize
 * write the menu's values back to the camera through its properties and network bridge. Cancel
 * restores the recorded state, or destroys the camera if the menu was opened by a create request.
 * Menu state lives in shared fields that ClearMenuVisuals resets, so only one menu can be open at
 * once.
 */
using System;
using System.Linq;
using System.Threading;
using Ulink.Runtime;
using _Absorber.App.Components.Absorber.Model.Components.FieldOfView;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Components.Field.CompositeFields.CameraSettingsComposite;
using _Absorber.AppUI.Controllers.Popup.MenuPopup;
using _Absorber.AppUI.Views;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using static Doozy.Runtime.Signals.StreamId;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.AppUI.UIBuilder.Popups
{
    [AbsLog]
    public class CameraEditMenuBuilder : MonoBehaviour
    {
        /// <summary>
        /// Snapshot taken when the menu opens. Revert writes it back, and
        /// GetMapLocatableCreationArguments copies it as the base for edited values.
        /// </summary>
        private MapLocatableSaveState? _originalState;

        private CameraEditMenuController _menuController;
        private CameraEditMenuElement _menuVisuals;

        /// <summary>
        /// Set by OnEditCamera before the menu is built and cleared by ClearMenuVisuals or a
        /// missing location. It gates every new open request.
        /// </summary>
        private bool _isMenuOpen;
        private bool _isCreating;

        /// <summary>
        /// Each processor raises DataReceived for its Popup stream; Start and OnDestroy attach and
        /// detach the handlers in pairs.
        /// </summary>
        private readonly Plugins.Doozy.Runtime.SignalUtility.SignalProcessor<StreamId.Popup, (UniversalMapLocatable, bool)> _createProcessor = new (StreamId.Popup.MapLocatableMenu);
        private readonly Plugins.Doozy.Runtime.SignalUtility.SignalProcessor<StreamId.Popup, UniversalMapLocatable> _editProcessor = new (StreamId.Popup.MapLocatableEditor);

        private IPopupData _currentPopup;

        private UniversalMapLocatable _targetCamera;

        /// <summary>
        /// Owns the token for the SyncRotationToMenu loop; cancelling it stops the loop before the
        /// menu fields are cleared.
        /// </summary>
        private CancellationTokenSource _rotateSource;

        /// <summary>
        /// Static and lazy, so the logger is created on first use; OnRuntimeInitializeOnLoadMethod
        /// may replace it.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<CameraEditMenuBuilder>);

        private static ILogger Logger => _loggerLazy.Value;

        public void Start()
        {
            _editProcessor.DataReceived += OnEditCamera;
            _createProcessor.DataReceived += OnCreateCamera;
        }

        public void OnDestroy()
        {
            _editProcessor.DataReceived -= OnEditCamera;
            _createProcessor.DataReceived -= OnCreateCamera;
        }

        #region Popup Receivers

        private void OnCreateCamera((UniversalMapLocatable, bool) data)
        {
            // This flag decides whether cancelling destroys the camera. It is set only when this
            // request opened the menu, and it is cleared on finalize or revert.
            var wasOpen = _isMenuOpen;
            OnEditCamera(data.Item1);
            if (!wasOpen && _isMenuOpen) _isCreating = true;
        }

        private void OnEditCamera(UniversalMapLocatable locatable)
        {
            // Locatables whose blueprint has no FieldOfViewCameraComponent are ignored, and the
            // menu state is left untouched.
            if (!locatable.baseBlueprint.components.Any(x => x is FieldOfViewCameraComponent))
                return;
           
            // Only one popup at a time. A request that arrives while the menu is open is dropped,
            // including its creation flag.
            if (_isMenuOpen)
                return;
            
            _isMenuOpen = true;

            _targetCamera = locatable;
            // The same save state supplies the opening location and the values loaded into the
            // menu, which also become _originalState.
            OpenCameraEditMenu(_targetCamera.GetSaveState(true).locatableInfo, _targetCamera.GetSaveState(true));
        }

        #endregion

        #region Menu Management

        private void OpenCameraEditMenu(NetworkLocation? location, MapLocatableSaveState? valuesToLoad = null)
        {
            // Without a location nothing opens, and the _isMenuOpen flag set by the caller is
            // cleared again.
            if (location == null) { _isMenuOpen = false; return; }
            
            // Create menu visuals and controller
            _menuVisuals = new CameraEditMenuElement();
            _menuController = new CameraEditMenuController();

            _menuController.Initialize(_menuVisuals);
            _menuVisuals.userData = _menuController;

            // LoadSaveStateIntoMenu sets Location again from the same state, so this assignment
            // matters only when no values are loaded.
            _menuController.Location = location.Value;
            
            if (valuesToLoad != null)
            {
                _originalState = valuesToLoad;
                LoadSaveStateIntoMenu(valuesToLoad.Value);
            }

            // The event handlers are attached after the popup is created and before it is shown;
            // ClearMenuVisuals unbinds the controller instead of detaching them.
            _currentPopup = new ElementPopup(_menuVisuals, _menuController, true).SetPosition(PopupPosition.Middle);
            _menuController.CancelEdit += RevertMenuState;
            _menuController.EditUpdated += UpdateMenuState;
            _menuController.FinalizeEdit += FinalizeMenuState;

            // Any earlier loop is stopped before a new one starts. Linking to
            // destroyCancellationToken also ends the loop when this component is destroyed.
            _rotateSource?.Cancel();
            _rotateSource?.Dispose();
            _rotateSource = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            SyncRotationToMenu(_rotateSource.Token).Forget();
            _currentPopup.Show();
        }

        private void SyncMenuToLocatable(bool useNew = true)
        {
            // When useNew is true, values come from the live menu; when false, from the snapshot
            // taken on open. If the needed data is missing, the camera is left as it is.
            var state = useNew ? GetMapLocatableCreationArguments() : _originalState;
            if (state == null || _targetCamera == null)
                return;

            // Properties, position and rotation are pushed separately, in that order, through the
            // locatable and its network bridge.
            _targetCamera.LocatableProperties.UpdateProperties(state.Value.properties, true, false);
            _targetCamera.NetworkBridge.TeleportMapLocatable(state.Value.locatableInfo);
            _targetCamera.NetworkBridge.RotateMapLocatable(state.Value.localRenderRot);
        }

        #endregion

        #region Callbacks

        private void FinalizeMenuState()
        {
            // The final menu values are applied before ClearMenuVisuals drops the controller and
            // target they are read from.
            UpdateMenuState();
            ClearMenuVisuals();
            _isCreating = false;
        }

        private void UpdateMenuState()
        {
            SyncMenuToLocatable();
        }

        private void RevertMenuState()
        {
            // A camera made by a create request is destroyed on cancel. The flag is cleared first,
            // so a second cancel cannot destroy again.
            if (_isCreating && _targetCamera)
            {
                _isCreating = false;
                MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(_targetCamera);
            }
            
            // This runs after the possible destroy and still uses the stored target and snapshot.
            SyncMenuToLocatable(false);
            ClearMenuVisuals();
        }

        #endregion

        #region Util

        private MapLocatableSaveState? GetMapLocatableCreationArguments()
        {
            if (_menuController == null || _targetCamera == null)
                return null;
            
            var blueprint = _targetCamera.baseBlueprint;
            if(blueprint == null)
            {
                Logger.Warning(this, "Null blueprint on current asset selection?!?!");
                return null;
            }

            var usedLocatableName = _menuController.LocatableName;
            // An empty or null menu name falls back to the blueprint name; for example, a name of
            // "" becomes blueprint.BlueprintName.
            var usedName = string.IsNullOrEmpty(usedLocatableName) ? blueprint.BlueprintName : usedLocatableName;

            var props = new MapLocatablePropertiesSerialized();
        
            props.UpdateValueOfProperty(new MapLocatableDescriptionProperty { Description = _menuController.Description });
            props.UpdateValueOfProperty(new MapLocatableNameProperty { Name = usedName });
            props.UpdateValueOfProperty(new MapLocatableVideoStreamProperty { VideoUrl = _menuController.VideoUri, CameraSettings = _menuController.CameraSettings});

            if (_originalState != null)
            {
                // MapLocatableSaveState is a value type (it is used as Nullable), so existing is a
                // copy. The edits below leave _originalState intact for a later revert and keep
                // its other fields, such as the instance id.
                var existing = _originalState.Value;
                existing.locatableName = usedName;
                existing.locatableInfo = _menuController.Location;
                // Only yaw is kept: a heading of 90 gives Quaternion.Euler(0, 90, 0), with pitch
                // and roll set to zero.
                existing.localRenderRot = Quaternion.Euler(0, _menuController.CameraSettings.Heading, 0);
                existing.properties = props;
                existing.blueprintGuid = blueprint.BlueprintIdentifier.guid;
                existing.blueprintName = blueprint.BlueprintName;
                return existing;
            }
            
            // With no snapshot, a fresh state is built with instanceGuid 0.
            return new MapLocatableSaveState
            {
                locatableName = usedName,
                locatableInfo = _menuController.Location,
                blueprintGuid = blueprint.BlueprintIdentifier.guid,
                blueprintName = blueprint.BlueprintName,
                localRenderRot = Quaternion.Euler(0, _menuController.CameraSettings.Heading, 0),
                instanceGuid = 0,                    
                properties = props
            };
        }

        private void ClearMenuVisuals()
        {
            // The loop is cancelled before the controller and target are set to null, so it does
            // not touch them after cleanup.
            _rotateSource?.Cancel();
            _rotateSource?.Dispose();
            _rotateSource = null;
            _currentPopup?.Close();
            
            _isMenuOpen = false;
            
            _menuController?.Unbind();
            _menuController = null;

            _currentPopup = null;
            _menuVisuals = null;
            _originalState = null;
            _targetCamera = null;
        }
        #endregion
        
        #region Editing

        private void LoadSaveStateIntoMenu(MapLocatableSaveState state)
        {
            if (_menuController == null) return;

            _menuController.Location = state.locatableInfo;
            
            // Name, description and video values are applied only when present. The name falls
            // back to the blueprint name, and the description and URL fall back to empty strings.
            var saved = (MapLocatablePropertiesSerialized)state.properties;
            var name = state.blueprintName;
            if (saved?.TryGetValueOfProperty(out MapLocatableNameProperty nameProp) == true)
            {
                name = nameProp.Name;
            }
                
            if (saved?.TryGetValueOfProperty(out MapLocatableDescriptionProperty descProp) == true)
            {
                _menuController.Description = descProp.Description ?? string.Empty;
            } 

            if (saved?.TryGetValueOfProperty(out MapLocatableVideoStreamProperty videoProp) == true)
            {
                _menuController.VideoUri = videoProp.VideoUrl ?? string.Empty;
                                
                var settings = videoProp.CameraSettings.GetValueOrDefault();
                // The heading comes from the saved render rotation's yaw, not from the stored
                // camera settings. A saved rotation of Euler(0, 45, 0) gives Heading 45.
                settings = settings with { Heading = state.localRenderRot.eulerAngles.y };                                              
                _menuController.CameraSettings = settings;
            }
            
            _menuController.LocatableName = name.ToString();
        }

        private async UniTask SyncRotationToMenu(CancellationToken token)
        {
            // The loop runs once per frame until it is cancelled or the target or controller is
            // cleared.
            while (!token.IsCancellationRequested && _targetCamera != null && _menuController != null)
            {
                var targetRot = _targetCamera.RenderContainer.transform.localRotation.eulerAngles.y;
                
                // Heading is overwritten only when the difference exceeds the threshold. With
                // Heading 90 and a render yaw of 91.5, the difference is 1.5 and nothing changes;
                // at 95 it becomes 95. The plain difference does not wrap, so 359 against 1 gives
                // 358 and updates.
                if (Mathf.Abs(_menuController.Heading - targetRot) > 2.822f)
                {
                    _menuController.Heading = targetRot;
                }
                
                // Location is copied every frame, even when nothing has changed.
                _menuController.Location = _targetCamera.MapCoords;
                
                await UniTask.NextFrame(token);
            }
        }
        
        
        /// <summary>
        /// Runs at subsystem registration, before scenes load. A logger created in an earlier play
        /// session is replaced with a fresh lazy, because static fields can persist between
        /// sessions when domain reload is off.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<CameraEditMenuBuilder>);
            }
        }
        #endregion
    }
}
