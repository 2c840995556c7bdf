using System.Collections.Generic;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.Network.Render {
    public partial class RenderLayerManager {
        #region Server RPCs

        /// <summary>
        /// Any client may switch a render layer. The server writes the new status into the
        /// networked layer list (an unknown layer is registered with it), and every peer applies it
        /// from the list change. Setting the status a layer already has changes nothing.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        public void SetLayerStatus_ServerRPC(string layerName, bool state) {
            var index = _layerNames.IndexOf(new NetworkRenderLayer { layerName = layerName });
            if (index < 0) {
                _layerNames.Add(new NetworkRenderLayer { layerName = layerName, renderStatus = state });
                return;
            }

            if (_layerNames[index].renderStatus == state) return;
            _layerNames[index] = new NetworkRenderLayer { layerName = layerName, renderStatus = state };
        }

        #endregion

        /// <summary>
        /// The networked layers with their status, in registration order (what a save records).
        /// Before spawn the list is empty.
        /// </summary>
        public IEnumerable<NetworkRenderLayer> GetRenderLayers() {
            if (!IsSpawned) yield break;
            for (var i = 0; i < _layerNames.Count; i++) yield return _layerNames[i];
        }

        public partial struct NetworkRenderLayer {
            /// <summary>
            /// A layer equals its name, so the list can be searched by name.
            /// </summary>
            public bool Equals(string other) => layerName.ToString() == other;
        }
    }
}
