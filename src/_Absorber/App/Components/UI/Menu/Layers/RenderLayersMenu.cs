/*
 * Builds a layers menu of toggle buttons and keeps it in step with the networked
 * RenderLayerManager. Start runs StartAsync, which waits for the manager to spawn and for services
 * to load. It then registers the two serialized service buttons, adds the "Visuals" group and
 * fills it with an Assets item plus one item per entry in _visualLayers. Presses go to the
 * manager, and LayerChanged events come back through SetLayerButtonState to update the matching
 * button. Subscriptions are made in OnEnable and dropped in OnDisable, or when the client mode no
 * longer includes activeApplicationMode.
 */
using System;
using System.Collections.Generic;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Config;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Managers.ViewerState;
using _Absorber.Infrastructure.Services.DataStore;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Layers
{
    [AbsLog]
    public class RenderLayersMenu : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Mode flag this menu works in; OnClientModeChanged stops layer updates when a new mode
        /// lacks it.
        /// </summary>
        [SerializeField] private ApplicationMode activeApplicationMode;

        [Tooltip("Prefab used for a group of elements")] [SerializeField]
        private InterfaceReference<IGenericButton> groupButtonPrefab;

        [Tooltip("Prefab used for elements")] [SerializeField]
        private InterfaceReference<IGenericButton> itemButtonPrefab;

        [SerializeField] private InterfaceReference<IContentPopulator> contentPopulator;
        [SerializeField] private InterfaceReference<IGenericButton> labelButton;
        [SerializeField] private InterfaceReference<IGenericButton> mapillaryButton;

        private const string VisualGroupName = "Visuals";
        private const string AssetsItemName = "Assets";

        /// <summary>
        /// Maps manager layer keys to item labels; SetLayerButtonState finds items in the group by
        /// label, so labels must be unique.
        /// </summary>
        private readonly Dictionary<string, string> _visualLayers = new()
        {
            { "camera", "Cameras" },
            { "favorites", "Favorites Pins" },
            { "tilesets", "3D Maps Pins" }
        };

        /// <summary>
        /// Layer key to serialized scene button, filled by SetupServiceButtons before CreateLayers
        /// reads it.
        /// </summary>
        private readonly Dictionary<string, IGenericButton> _staticLayers = new();
        private DataStoreService _dataStore;

        #endregion

        #region Unity Methods

        private void Start() => StartAsync().Forget();

        private void OnEnable()
        {
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.LayerChanged += OnLayerStateChanged;
            MonoBehaviourSingleton<ClientModeStateManager>.Instance.ClientModeChanged += OnClientModeChanged;
        }

        private void OnDisable()
        {
            UnregisterEvents();
            MonoBehaviourSingleton<ClientModeStateManager>.Instance.ClientModeChanged -= OnClientModeChanged;
        }

        private void UnregisterEvents()
        {
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.LayerChanged -= OnLayerStateChanged;
        }

        #endregion

        #region Implementation

        private async UniTaskVoid StartAsync()
        {
            // The manager must exist and be spawned before GetLayerStatus or IsAssetsEnable are
            // read; the wait is cancelled if this object is destroyed first.
            await UniTask.WaitUntil(
                () => AbsorberNetworkSingleton<RenderLayerManager>.Instance &&
                      AbsorberNetworkSingleton<RenderLayerManager>.Instance.IsSpawned,
                cancellationToken: destroyCancellationToken);

            await ServicesLoader.AwaitServicesLoaded();

            SetupServiceButtons();
            
            ContentGroupCreationArguments groupArguments =
                new(groupButtonPrefab.Value, VisualGroupName);
            
            // The group must exist before CreateLayers, since every item is placed with
            // TryAddToGroup under VisualGroupName.
            contentPopulator.Value.AddGroup(groupArguments);
            
            CreateLayers();
        }

        private void SetupServiceButtons()
        {
            var definition = ServiceLocator.GetByType<OverlayLayerDefinition>();


            var isMapillaryServiceReady = true;
            var isWikimapiaServiceReady = true;
            // A button stays enabled only when some overlay definition has its provider: a
            // Mapillary definition keeps mapillaryButton enabled, an OpenWeather one keeps
            // labelButton enabled.
            foreach (var service in definition)
            {
                switch (service.Definition.Provider)
                {
                    case OverlayLayerProvider.Mapillary:
                        isMapillaryServiceReady = false;
                        break;
                    case OverlayLayerProvider.OpenWeather:
                        isWikimapiaServiceReady = false;
                        break;
                }
            }

            if (isMapillaryServiceReady)
                mapillaryButton.Value.Disable();
            if (isWikimapiaServiceReady)
                labelButton.Value.Disable();

            // Both are registered even when disabled, so they still receive state updates.
            _staticLayers.Add("mapillary", mapillaryButton.Value);
            _staticLayers.Add("point", labelButton.Value);
        }

        private void CreateLayers()
        {
            CreateAssetsLayer();

            foreach (var layer in _visualLayers.Keys)
            {
                // The lambda captures layer, so each item toggles its own key; for example,
                // pressing "Cameras" calls ToggleLayer("camera", isOn).
                var button = AbsorberNetworkSingleton<RenderLayerManager>.Instance.GetLayerStatus(layer);

                var str = _visualLayers[layer];
                var itemData =
                    new ContentItemCreationArguments(
                        itemButtonPrefab.Value, str, InitialState: button, Pressable: true, OnPressed: isOn =>
                        {
                            SetInternalLayerState(layer, isOn);
                        });

                contentPopulator.Value.TryAddToGroup(VisualGroupName, itemData, out _);
            }

            // Gives static buttons their current state and, on this first call, their click
            // handler.
            foreach (var value in _staticLayers.Keys)
            {
                var state = AbsorberNetworkSingleton<RenderLayerManager>.Instance.GetLayerStatus(value);
                SetLayerButtonState(value, state);
            }
        }

        private void CreateAssetsLayer()
        {
            var assetsLayerState = AbsorberNetworkSingleton<RenderLayerManager>.Instance.IsAssetsEnable();

            ContentItemCreationArguments assetsData =
                new(
                    itemButtonPrefab.Value,
                    AssetsItemName,
                    InitialState: assetsLayerState, Pressable: true,
                    OnPressed: isOn =>
                    {
                        AbsorberNetworkSingleton<RenderLayerManager>.Instance.SetAssetsLayer(isOn);
                    });

            contentPopulator.Value.TryAddToGroup(VisualGroupName, assetsData, out _);
        }

        private void OnLayerStateChanged((string name, bool state) layer) =>
            SetLayerButtonState(layer.name, layer.state);

        private void SetInternalLayerState(string layerName, bool isOn) =>
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.ToggleLayer(layerName, isOn);

        private void SetLayerButtonState(string layerName, bool state)
        {
            if (_staticLayers.TryGetValue(layerName, out var button))
            {
                button.IsToggled = state;

                // ??= attaches the handler only while none is set, so later state updates keep it.
                button.OnButtonClick ??= isOn =>
                {
                    SetInternalLayerState(layerName, isOn);
                };
            }

            // For example, a change to "favorites" sets the "Favorites Pins" item; a key in
            // neither dictionary updates no button here.
            if (_visualLayers.TryGetValue(layerName, out var name)) 
                contentPopulator.Value.SetChildItemToggleState(VisualGroupName, name, state);

            // Asset-layer changes set the Assets item from the manager's overall IsAssetsEnable,
            // not from the event's state.
            if (RenderLayerManager.IsAssetLayer(layerName))
                contentPopulator.Value.SetChildItemToggleState(VisualGroupName, AssetsItemName,
                    AbsorberNetworkSingleton<RenderLayerManager>.Instance.IsAssetsEnable());
        }

        private void OnClientModeChanged(ApplicationMode mode)
        {
            // Only LayerChanged is dropped; the mode subscription stays, and layer events resume
            // only on the next OnEnable.
            if (!mode.HasFlag(activeApplicationMode))
                UnregisterEvents();
        }

        #endregion
    }
}
