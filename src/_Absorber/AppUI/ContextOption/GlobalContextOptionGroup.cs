/*
 * Context-menu options for a map, in two groups: options that act on a clicked map location (the
 * nullable `_context` inherited from `MapContextOptions`) and options that act on one selected
 * `UniversalMapLocatable` through `MapLocatableContextOption`. Each option reports through
 * `IsActive` and `IsValid` whether it is shown and usable, and does its work in
 * `ActivateOptionInternal(state)`. That work is either sending a Doozy `Signal` to a popup or
 * stream, or calling a networked singleton manager. Toggle-style options report their current
 * on/off state through `GetCurrentState`. The video player option keeps a static owner shared by
 * every instance, so only one locatable at a time owns the visible stream.
 */
#nullable enable
using System;
using _Absorber.App.Utility;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Popup;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.VideoStream;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.Infrastructure.Utility.Clipboard;
using _Absorber.Infrastructure.Utility.VideoStream.Impl;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Sirenix.Serialization;
using Unity.Netcode;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.ContextOption
{
    /*****************************************************************/
    /*****************************************************************/
    [Serializable]
    [AbsLog]
    public class OpenMapLocatableSelectMenu : MapContextOptions
    {
        /// <summary>
        /// The logger is created on first access and shared by every instance, because the field is
        /// static.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<OpenMapLocatableSelectMenu>());
        private static ILogger Logger => _loggerLazy.Value;
        
        private MapLocatableSaveState? _lastCreatedLocatable;

        public override bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// `IsValid` is always true, so whether the menu entry appears depends only on a location
        /// having been supplied.
        /// </summary>
        public override bool IsActive
        {
            get { return _context.HasValue; }
        }

        protected override void ActivateOptionInternal(bool state)
        {
            // The popup receives the location context itself, so it knows where to place whatever
            // is chosen.
            if (!_context.HasValue) return;
            Signal.Send(StreamId.Popup.MapLocatableSelectPopup, _context);
        }

        // Reset lazy logger on domain reload (Editor)
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // A fresh `Lazy` makes the next `Logger` access call `ZLog.GetLogger` again instead of
            // returning the logger cached before the reload. If the value was never created, the
            // existing `Lazy` is still unevaluated and can be kept.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<OpenMapLocatableSelectMenu>());
            }
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [Serializable]
    public class SpawnSpecificMapLocatable : MapContextOptions
    {
        [SerializeField] private MapLocatableFactoryBlueprint _blueprint;
        /// <summary>
        /// Relies on the blueprint's implicit bool conversion, so an unassigned blueprint hides the
        /// option and also makes it invalid.
        /// </summary>
        public override bool IsActive => _blueprint;
        public override bool IsValid => _blueprint && _context is not null;

        protected override void ActivateOptionInternal(bool state)
        {
            // Only the "on" activation builds anything; a false state is ignored.
            if (!state || _context is null) return;
            string name = _blueprint.BlueprintName;
            // The locatable starts from a new default property set, and its name is taken from the
            // blueprint.
            MapLocatableProperties mapLocatableProperties = new MapLocatableProperties();

            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(_blueprint, _context.Value, name, mapLocatableProperties.Properties);
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [Serializable]
    public class CreateFavoriteAtLocation : MapContextOptions
    {
        public override bool IsActive { get { return true; } }
        /// <summary>
        /// The entry is always shown but usable only once a clicked location exists.
        /// </summary>
        public override bool IsValid { get { return _context is not null; } }

        protected override void ActivateOptionInternal(bool state)
        {
            if (_context is null) return;
            // Opens the favorites editor prefilled with the clicked position and the map's current
            // zoom, leaving the name empty for the user to fill in. The payload is typed as
            // nullable to match the stream's signal type.
            Signal.Send<NamedLocation?>(StreamId.DataStream.OpenFavoritesEditor, new NamedLocation()
            {

                Latitude = _context.Value.Latitude,
                Longitude = _context.Value.Longitude,
                Zoom = ActiveMap.Current.GetZoomLevel(),
                Name = string.Empty,
            });
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    public class PasteLocatableContextOption : MapContextOptions
    {
        public override bool IsValid
        {
            get
            {
                // Enabled only when the clipboard currently holds a locatable save state.
                return _context is not null && AbsClipboard.HasData<MapLocatableSaveState>();
            }
        }

        protected override void ActivateOptionInternal(bool state)
        {
            // The clipboard is read again here because its contents may have changed since
            // `IsValid` was checked. The `state` argument is ignored, so each activation pastes
            // once.
            if (!AbsClipboard.TryGetData<MapLocatableSaveState>(out var saveState) || !saveState.HasValue || _context is null) return;

            MapLocatableSaveState newState = saveState.Value;
            // The copy is moved to the clicked location.
            newState.locatableInfo = _context.Value;
            // The instance id is reset to 0L rather than keeping the copied locatable's value.
            newState.instanceGuid = 0L;

            // When the clipboard also holds a group save state, the group path replaces the single
            // build: the group's owner becomes the relocated copy, and the whole group is loaded
            // from it.
            if (AbsClipboard.TryGetData<MapLocatableGroupSaveState>(out var groupSaveState) && groupSaveState.HasValue)
            {
                MapLocatableGroupSaveState groupSave = groupSaveState.GetValueOrDefault();
                groupSave.ownerState = newState;
                
                AbsorberNetworkSingleton<LocatableGroupingManager>.Instance.LoadGroupFromSaveState(groupSave);
                // Returns so the owner is not built a second time. Because no build callback is
                // passed on this path, no placement sound plays for a group paste.
                return;
            }
            
            // Builds a single locatable from the relocated state; `OnBuildCallback` runs once the
            // bridge reports the build.
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(newState, OnBuildCallback);
        }

        private void OnBuildCallback(long guid, NetworkObjectReference locatableReference)
        {
            // Gives audible feedback that the paste landed; the guid and reference are not needed
            // for that.
            StaticAudioClipLookup.PlayClip(AudioClipType.PlaceUiElement);
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitlyAttribute]
    public class DeleteAllAssetsContextOption : MapContextOptions
    {
        public override bool IsValid
        {
            get { return true; }
        }

        protected override void ActivateOptionInternal(bool state)
        {
            // Nothing is deleted here: the popup only runs `PerformDestroyAllAssets` when OK is
            // pressed, and cancelling does nothing.
            new MessagePopup()
                .SetContent(Locale_Messages.DeleteAssets)
                .SetOkButton(Locale_Buttons.Delete)
                .SetTitle(Locale_MenuTitles.DeleteAssets)
                .PerformOnOk(PerformDestroyAllAssets)
                .SetCancelButton("Cancel")
                .SetMessageType(PopupMessageType.Warning)
                .Show();
        }

        /// <summary>
        /// Static because it touches no instance state. The trash sound is played before the
        /// manager removes every toolbox item.
        /// </summary>
        private static void PerformDestroyAllAssets()
        {
            StaticAudioClipLookup.PlayClip(AudioClipType.AssetTrashed);
            MapLocatableManager.Instance.DestroyAllToolBoxItems();
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    public class CreateCameraContextOption : MapContextOptions
    {
        /// <summary>
        /// Serialized through Odin's serializer rather than Unity's `SerializeField`.
        /// </summary>
        [OdinSerialize] private MapLocatableFactoryBlueprint cameraBlueprint;
        public override bool IsValid
        {
            // Validity depends only on there being an active map, not on the context; the context
            // is checked at activation instead.
            get { return !ActiveMap.IsInvalid; }
        }

        protected override void ActivateOptionInternal(bool state)
        {
            // The property pattern unwraps the nullable location into `networkLocation` and exits
            // when no location was supplied.
            if(_context is not {} networkLocation) return;
            
            // Builds a locatable named "Camera" with empty serialized properties and an id of 0L,
            // and asks to be called back when it exists.
            AbsorberNetworkSingleton<MapLocatableFactoryNetworkBridge>.Instance.BuildLocatable(cameraBlueprint, networkLocation, "Camera", new MapLocatablePropertiesSerialized(), 0L, OnLocatableBuilt);
        }

        private void OnLocatableBuilt(long id, NetworkObjectReference locatableReference)
        {
            // The callback gives up silently when the network reference cannot be resolved locally
            // or the object has no `UniversalMapLocatable`.
            if (!locatableReference.TryGet(out var networkObject))
            {
                return;
            }
            if (!networkObject.TryGetComponent(out UniversalMapLocatable locatable))
            {
                return;
            }
            // Fire-and-forget: waiting for the build must not block the network callback.
            OpenMenuAsync(locatable).Forget();
        }

        private async UniTask OpenMenuAsync(UniversalMapLocatable locatable)
        {
            // `UniTask.WaitUntil` polls the predicate each frame until the locatable reports it is
            // fully built, and only then opens its menu. The `(locatable, true)` tuple is the
            // payload that the menu stream expects.
            await UniTask.WaitUntil(() => locatable.IsFullyBuilt);
            Signal.Send(StreamId.Popup.MapLocatableMenu, (locatable, true));
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    public abstract class MapLocatableContextOption : ContextMenuOption<UniversalMapLocatable>
    {
        /// <summary>
        /// Cached alongside the context so subclasses can query network managers by
        /// `NetworkObject`. It is null when the locatable has no such component.
        /// </summary>
        protected NetworkObject? _networkObject;
        private void SetLocatable(UniversalMapLocatable locatable)
        {
            _context = locatable;
            _networkObject = _context.GetComponent<NetworkObject>();
        }

        public override bool IsActive => true;
        public override bool IsValid => true;
        /// <summary>
        /// Routing `SetContext` through `SetLocatable` keeps `_context` and `_networkObject` in
        /// step whenever the context changes.
        /// </summary>
        public override void SetContext(UniversalMapLocatable context) => SetLocatable(context);
    }
    /*****************************************************************/
    /*****************************************************************/
    public class TilesetPinContextOption<T> : MapLocatableContextOption
        where T : TilesetContextOption, new()
    {
        private T? _baseOption;
        /// <summary>
        /// Created on first use through the `new()` constraint and then reused, so all state lives
        /// in the wrapped tileset option.
        /// </summary>
        private T BaseOption => _baseOption ??= new T();
        
        /// <summary>
        /// Sealed so that visibility, validity, state and activation always come from the wrapped
        /// option.
        /// </summary>
        public sealed override bool IsActive => BaseOption.IsActive;

        public sealed override bool IsValid => BaseOption.IsValid;
        
        public sealed override void SetContext(UniversalMapLocatable context)
        {
            // The pin's context is translated into the tileset option's context: the tile status
            // cached on the locatable. When that value is missing or null, the wrapped option gets
            // `default`, so it reflects "no tile".
            if (!context.TryGetMapLocatableCachedValue<TilesetNetworkManager.NetcodeTileStatus>(out var cachedValue) || cachedValue is null)
            {
                BaseOption.SetContext(default);
                return;
            }
            BaseOption.SetContext(cachedValue.LastKnownValue);
        }

        public sealed override bool GetCurrentState() => BaseOption.GetCurrentState();

        /// <summary>
        /// Calls the wrapped option's public `ActivateOption`, so any handling the base class adds
        /// around activation also runs for the wrapped option.
        /// </summary>
        protected sealed override void ActivateOptionInternal(bool state) => BaseOption.ActivateOption(state);
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    public class TrackObjectContextOption : MapLocatableContextOption
    {
        protected override void ActivateOptionInternal(bool state)
        {
            // True starts following this locatable; false stops following it.
            if (state)
            {
                AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance.RegisterFollowTarget(_context);
                return;
            }
            
            AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance.UnregisterFollowTarget(_context);
        }

        public override bool GetCurrentState()
        {
            // Reports "off" when the locatable has no `NetworkObject` or the tracking manager is
            // absent, instead of querying a missing instance.
            if (_networkObject == null || AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance == null)
            {
                return false;
            }
            return AbsorberNetworkSingleton<TrackedObjectNetworkManager>.Instance.IsCurrentFollowTarget(_networkObject);
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    public class NavigateToMapLocatableContextOption : MapLocatableContextOption
    {
        protected override void ActivateOptionInternal(bool state)
        {
            // One-shot action: only the "on" activation moves the map.
            if (!state) return;
            // Asks the server to pan smoothly to the locatable's coordinates while keeping the
            // current zoom level.
            ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(_context.MapCoords.Latitude, _context.MapCoords.Longitude, ActiveMap.Current.GetZoomLevel());
        }

        /// <summary>
        /// A one-shot action, so it never shows as toggled on.
        /// </summary>
        public override bool GetCurrentState() => false;
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    public class MeasureMapLocatableContextOption : MapLocatableContextOption
    {
        /// <summary>
        /// Hidden from the menu; activation does nothing.
        /// </summary>
        public override bool IsActive { get { return false; } }

        protected override void ActivateOptionInternal(bool state)
        {
        }

        public override bool GetCurrentState() => false;
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    public class ViewShedMapLocatableContextOption : MapLocatableContextOption
    {
        protected override void ActivateOptionInternal(bool state)
        {
            // No context, so there is nothing to toggle.
            if (_context == default) return;

            // The viewshed's current state decides the action and the `state` argument is ignored:
            // an active viewshed is removed, otherwise one is registered.
            if (AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.HasActiveViewshed(_context))
            {
                AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.RemoveViewshedTool(_context);
                return;
            }
            AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.RegisterViewshedTool(_context);
        }

        public override bool GetCurrentState()
        {
            // Reports "off" without a context or a viewshed manager.
            if (_context == null || AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance == null)
            {
                return false;
            }
            return AbsorberNetworkSingleton<ViewshedNetworkManager>.Instance.HasActiveViewshed(_context);
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    public class RadiusMapLocatableContextOption : MapLocatableContextOption
    {
        /// <summary>
        /// Hidden from the menu, and activation has no effect.
        /// </summary>
        public override bool IsActive { get { return false; } }

        protected override void ActivateOptionInternal(bool state)
        {
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    public class FirstPersonViewMapLocatableContextOption : MapLocatableContextOption
    {
        /// <summary>
        /// Hidden from the menu, and activation has no effect.
        /// </summary>
        public override bool IsActive { get { return false; } }

        protected override void ActivateOptionInternal(bool state)
        {
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    public class ThirdPersonViewMapLocatableContextOption : MapLocatableContextOption
    {
        /// <summary>
        /// Hidden from the menu, and activation has no effect.
        /// </summary>
        public override bool IsActive { get { return false; } }

        protected override void ActivateOptionInternal(bool state)
        {
        }
    }
    /*****************************************************************/
    /*****************************************************************/
    [UsedImplicitly]
    [AbsLog]
    public class LiveVideoMapLocatableContextOption : MapLocatableContextOption
    {
        public override void SetContext(UniversalMapLocatable context)
        {
            // The cached player belongs to the previous locatable, so it is cleared and looked up
            // again lazily for the new one.
            base.SetContext(context);
            _videoPlayer = null;
        }

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LiveVideoMapLocatableContextOption>());
        private static ILogger Logger => _loggerLazy.Value;
        
        /// <summary>
        /// Cache for the video component of the current context; null means "not yet found".
        /// </summary>
        private DeviceVideoAssetMenuItem? _videoPlayer;
        private DeviceVideoAssetMenuItem? VideoPlayer
        {
            get
            {
                if (_videoPlayer is null)
                {
                    // When the component is missing, a warning naming the blueprint is logged and
                    // the cache stays null. Every later access therefore retries the lookup and
                    // may warn again.
                    if (!_context.TryGetMapLocatableComponent<DeviceVideoAssetMenuItem>(out _videoPlayer) || _videoPlayer is null)
                    {
                        Logger.ZLogWarning($"Missing DeviceVideoAssetMenuItem on locatable {_context.baseBlueprint.BlueprintName}");
                    }
                }
                return _videoPlayer;
            }
        }

        protected override void ActivateOptionInternal(bool state)
        {
            // The toggle event receives the negation of `state`. When no player was found, the
            // null-conditional call makes this a no-op.
            VideoPlayer?.OnTogglePressed.Invoke(!state);
        }

        /// <summary>
        /// Reports "off" when the locatable has no video player.
        /// </summary>
        public override bool GetCurrentState() => VideoPlayer?.GetCurrentState() ?? false;
        // Reset lazy logger on domain reload (Editor)
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LiveVideoMapLocatableContextOption>());
            }
        }
    }  
    
    [UsedImplicitly]
    public class OpenVideoPlayerMapLocatableContextOption : MapLocatableContextOption
    {
        /// <summary>
        /// Static, so every instance shares a single owner; starting a stream on one locatable
        /// takes ownership away from any other.
        /// </summary>
        public static UniversalMapLocatable? CurrentStreamOwner { get; set; } = null;
        
        protected override void ActivateOptionInternal(bool state)
        {
            // The previous owner is always unsubscribed first. Otherwise its later kill would
            // close the canvas now showing another locatable's stream, and a repeated subscription
            // would fire `OnKill` twice.
            if (CurrentStreamOwner != null)
            {
                CurrentStreamOwner.OnKill -= OnKill;
            }
            if (state)
            {
                CurrentStreamOwner = _context;
                // Subscribing lets the canvas close itself if the owning locatable is killed while
                // streaming.
                CurrentStreamOwner.OnKill += OnKill;
                var cachedReference =
                    _context.GetOrCreateMapLocatableCachedValue<NetworkVideoStreamInformation>();    
                
                var streamInfo = cachedReference.LastKnownValue;
                // A video URL set in the locatable's properties overrides the stream URI from the
                // cached network information.
                if (_context.LocatableProperties.TryGetValueOfProperty<MapLocatableVideoStreamProperty>(out var streamMessage) && streamMessage.VideoUrl is not null)
                {
                    streamInfo.VideoStreamUri = streamMessage.VideoUrl;
                }

                // The display name starts as the blueprint name and is replaced by the locatable's
                // own name property only when that name is non-empty.
                string ownerName = string.Empty;
                
                if (_context != null)
                {
                    ownerName = _context.baseBlueprint.BlueprintName;
                    if (_context.LocatableProperties.TryGetValueOfProperty<MapLocatableNameProperty>(out MapLocatableNameProperty mapLocatableNameProperty) && mapLocatableNameProperty is not null &&
                        !string.IsNullOrEmpty(mapLocatableNameProperty.Name))
                    {
                        ownerName = mapLocatableNameProperty.Name;
                    }
                }

                var signalData = new VideoStreamNetworkController.VideoStreamSignalData()
                {
                    OwnerName = ownerName,
                    StreamInfo = streamInfo,
                    PlayState = true
                };
                // Playback is started with the owner's name and stream info, and then the video
                // canvas is shown.
                Signal.Send(StreamId.MapLocatables.TogglePlayVideoStreamSignal, signalData);
                Signal.Send(StreamId.MapLocatables.MapLocatableVideoCanvas, true);    
                return;
            }
            // The "off" path clears ownership and hides the canvas whether or not this option's
            // locatable was the owner.
            CurrentStreamOwner = null;
            Signal.Send(StreamId.MapLocatables.MapLocatableVideoCanvas, false);
        }

        public override bool GetCurrentState()
        {
            // Shows as on only for the locatable that currently owns the stream.
            return CurrentStreamOwner == _context;
        }

        private static void OnKill(IKillable? target)
        {
            // Kills of any object other than the current owner are ignored, so a stale handler
            // cannot close another locatable's stream.
            if (CurrentStreamOwner is null || CurrentStreamOwner != target)
            {
                return;
            }
            
            Signal.Send(StreamId.MapLocatables.MapLocatableVideoCanvas, false);
            CurrentStreamOwner = null;
        }
    }
}
