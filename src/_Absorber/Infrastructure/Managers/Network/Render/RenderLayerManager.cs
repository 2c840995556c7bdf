/*
 * Keeps a network-synchronized list of named render layers with on/off states, and applies state
 * changes to the RenderLayerElement objects registered on this peer. The server owns the
 * NetworkList, and any peer asks it to add layers or change states through server RPCs. Each peer
 * reacts to list change events by raising LayerChanged and calling UpdateLayerStatus on its own
 * elements for that layer. The element sets per layer name are local to each peer and are not
 * synchronized. On spawn the host seeds the default layers, while clients apply the entries they
 * already received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Session;
using _Absorber.Core.Network;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.Utilities;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.Render {
    [DefaultExecutionOrder(-1)]
    [AbsLog]
    public partial class RenderLayerManager : AbsorberNetworkSingleton<RenderLayerManager>, ISessionComponent {
        /// <summary>
        /// Layer names and initial states that the host registers when it spawns.
        /// </summary>
        [SerializeField] private List<(string layer, bool status)> _defaultLayers = new();
        /// <summary>
        /// Authoritative layer list. Entries compare by name only, so Contains and IndexOf find a
        /// layer whatever its current status.
        /// </summary>
        [NonSerialized] private NetworkList<NetworkRenderLayer> _layerNames = new();
        /// <summary>
        /// Elements registered on this peer, keyed by layer name. This is what SyncLayers notifies.
        /// </summary>
        [NonSerialized] private Dictionary<string, HashSet<RenderLayerElement>> _activeLayers = new();

        /// <summary>
        /// The two layers that IsAssetsEnable and SetAssetsLayer treat as one group.
        /// </summary>
        private static readonly string[] AssetLayers = {
            "maplocatable", // Map Locatables -> Spatial Anchors / Addressable Locatables
            "device" // Stand alone Devices
        };

        public event Action<string> ElementRegisteredToLayer;
        public event Action<string> ElementDeregisteredFromLayer;
        public event Action<(string layerName, bool state)> LayerChanged;

        #region AbsorberNetwork Methods

        public override void OnNetworkSpawn() {
            base.OnNetworkSpawn();
            // Subscribing before the host registers defaults means the host's own additions also
            // reach SetRenderLayer.
            _layerNames.OnListChanged += LayerNames_OnListChanged;

            if (IsServer || IsHost) // is Server/Host
            {
                // Register the default layers on the Host
                _defaultLayers.ForEach(x => RegisterLayer_ServerRPC(x.layer, x.status));
            }
            else {
                // Entries already present at spawn are applied directly, not through the change
                // handler.
                LoadFromNetwork(); // Load Layers From Server
            }
        }

        public override void OnNetworkDespawn() {
            _layerNames.OnListChanged -= LayerNames_OnListChanged;
            base.OnNetworkDespawn();
        }

        #endregion

        #region ISessionComponent Methods

        public void Init() { }

        public void CleanUp() { }

        #endregion

        #region Public Methods

        /// <summary>
        /// True only if every asset layer reports on. A layer missing from the list counts as on.
        /// </summary>
        public bool IsAssetsEnable() => AssetLayers.All(GetLayerStatus);

        public void SetAssetsLayer(bool state) {
            foreach (var layer in AssetLayers) ToggleLayer(layer, state);
        }

        public static bool IsAssetLayer(string layer) => AssetLayers.Contains(layer);

        public bool ContainsLayer(string layerName) {
            if (!IsSpawned) return false;
            return _layerNames.Contains(new NetworkRenderLayer { layerName = layerName });
        }

        /// <summary>
        /// Before spawn this returns false. After spawn an unknown name returns true, because
        /// IndexOf gives -1 and the first condition short-circuits.
        /// </summary>
        public bool GetLayerStatus(string layerName) {
            if (!IsSpawned) return false;
            var index = _layerNames.IndexOf(new NetworkRenderLayer { layerName = layerName });
            return index < 0 || _layerNames[index].renderStatus;
        }

        public void RegisterRenderer(string layerName, RenderLayerElement layer) {
            if (!_activeLayers.ContainsKey(layerName)) _activeLayers.Add(layerName, new HashSet<RenderLayerElement>());

            // Before spawn the element is still stored locally, but the layer is not requested
            // from the server by this call.
            if (!_layerNames.Contains(new NetworkRenderLayer { layerName = layerName }) && IsSpawned)
                RegisterLayer_ServerRPC(layerName);

            if (!_activeLayers[layerName].Contains(layer)) _activeLayers[layerName].Add(layer);
            // The event carries the element's own RenderLayerName, not the layerName argument.
            ElementRegisteredToLayer?.Invoke(layer.RenderLayerName);
        }

        public void UnregisterRenderer(string tag, RenderLayerElement layer) {
            if (!_activeLayers.ContainsKey(tag)) return;
            _activeLayers[tag].Remove(layer);
            // Fires only when the last element leaves the set. The empty set stays in the
            // dictionary.
            if (_activeLayers[tag].Count <= 0)
                ElementDeregisteredFromLayer?.Invoke(layer.RenderLayerName);
        }

        #endregion

        #region Layer Controls

        public void SetLayerOn(string layerName) => SetLayerStatus_ServerRPC(layerName, true);

        public void SetLayerOff(string layerName) => SetLayerStatus_ServerRPC(layerName, false);

        public void ToggleLayer(string layerTag, bool state) => SetLayerStatus_ServerRPC(layerTag, state);

        #endregion

        #region Network Methods

        /// <summary>
        /// Additions and value changes are handled the same way: the entry's name and status are
        /// applied.
        /// </summary>
        private void LayerNames_OnListChanged(NetworkListEvent<NetworkRenderLayer> changeEvent) {
            var layerName = changeEvent.Value.layerName.ToString();
            SetRenderLayer(layerName, changeEvent.Value.renderStatus);
        }

        private void SyncLayers(string changedLayer) {
            if (!_activeLayers.TryGetValue(changedLayer, out var layers)) return;
            layers.ForEach(layer => {
                if (layer != null) layer.UpdateLayerStatus();
            });
        }

        /// Used By Client to Initiate the Layer List
        private void LoadFromNetwork() {
            for (var i = 0; i < _layerNames.Count; i++) {
                var layer = _layerNames[i];
                SetRenderLayer(layer.layerName.ToString(), layer.renderStatus);
            }
        }

        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void RegisterLayer_ServerRPC(string layerName, bool value = true) {
            // Duplicate names are ignored, so value only takes effect the first time a layer is
            // registered and an existing status is kept.
            if (!_layerNames.Contains(new NetworkRenderLayer { layerName = layerName }))
                _layerNames.Add(new NetworkRenderLayer { layerName = layerName, renderStatus = value });
        }

        /// <summary>
        /// Listeners are notified before local elements refresh themselves.
        /// </summary>
        private void SetRenderLayer(string layerName, bool layerState) {
            Logger.Trace(this, $"Setting {layerName} render layer to {layerState}");
            LayerChanged?.Invoke((layerName, layerState));
            SyncLayers(layerName);
        }

        #endregion

        #region Logger Setup

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<RenderLayerManager>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod() {
            // Replaces the cached logger at subsystem registration, so a new play session does not
            // keep one created in an earlier session.
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<RenderLayerManager>());
        }

        #endregion

        public partial struct NetworkRenderLayer : INetworkSerializable, IEquatable<NetworkRenderLayer>, IEquatable<string> {
            /// <summary>
            /// Fixed-size storage, so layer names must fit within the 32-byte string's capacity.
            /// </summary>
            public FixedString32Bytes layerName;
            public bool renderStatus;

            /// <summary>
            /// renderStatus is ignored, so two entries for the same name with different states
            /// count as equal.
            /// </summary>
            public bool Equals(NetworkRenderLayer other) => layerName.Equals(other.layerName);

            public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter {
                serializer.SerializeValue(ref layerName);
                serializer.SerializeValue(ref renderStatus);
            }
        }
    }
}
