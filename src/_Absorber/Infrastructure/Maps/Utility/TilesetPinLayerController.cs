/*
 * Shows or hides a tileset pin according to the status of the render layer whose name matches the
 * pin's tileset name. It listens to two sources. Pin metadata updates pick up a new layer name and
 * apply that layer's current status at once. The RenderLayerManager's LayerChanged events are
 * applied only when they name the layer being followed. _layerName links the two sources.
 */
using System;
using _Absorber.Core.Network.Primatives;
using JetBrains.Annotations;
using UnityEngine;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Managers.Network.Render;
using Microsoft.Extensions.Logging;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Infrastructure.Maps.Utility
{
    [AbsLog("")]
    public class TilesetPinLayerController : MonoBehaviour
    {
        [SerializeField] private InterfaceReference<ITilesetPin> tileset;

        /// <summary>
        /// Layer the pin currently follows; layer events for any other name are ignored.
        /// </summary>
        private string _layerName = "";

        private void Awake()
        {
            // Both subscriptions are made in Awake and removed in OnDestroy, so both sources must exist
            // by then.
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.LayerChanged += OnLayerUpdated;
            tileset.Value.PinMetadataUpdated += OnMetadataUpdated;
        }

        private void OnDestroy()
        {
            // The manager may already be destroyed during teardown.
            var layerManager = AbsorberNetworkSingleton<RenderLayerManager>.Instance;
            if (layerManager != null)
                layerManager.LayerChanged -= OnLayerUpdated;
            tileset.Value.PinMetadataUpdated -= OnMetadataUpdated;
        }

        private void OnMetadataUpdated()
        {
            NetworkedTilesetData newData = tileset.Value.PinMetadata;
            // An unchanged name is skipped, so repeated metadata updates for the same tileset do
            // not re-apply the layer status.
            if (newData.tilesetName == _layerName) return;
            _layerName = newData.tilesetName;
            // A layer the manager does not know counts as hidden: if ContainsLayer is false, the
            // && skips GetLayerStatus and gives false.
            var status = AbsorberNetworkSingleton<RenderLayerManager>.Instance.ContainsLayer(_layerName)
                         && AbsorberNetworkSingleton<RenderLayerManager>.Instance.GetLayerStatus(_layerName);

            // Passed through OnLayerUpdated with the new name itself, so its name check passes and
            // the pin takes the current status immediately.
            OnLayerUpdated((_layerName, status));
        }

        /// <summary>
        /// Listener fired when RenderLayerManager determines a bit status has changed for a particular RenderLayer 
        /// </summary>
        private void OnLayerUpdated((string layerName, bool newStatus) data)
        {
            // Events for other layers are ignored, so only the followed layer can change the pin's
            // visibility.
            if (data.layerName != _layerName) return;
            tileset.Value.SetTilesetVisible(data.newStatus);
        }

        #region Logging

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<TilesetPinLayerController>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<TilesetPinLayerController>());
        }

        #endregion
    }
}
