/*
 * Connects texture layer services to the layer state held by the TextureServicesNetworkManager
 * singleton. Layer queries read that state. Each toggle is applied first to the active map's
 * texture tile layer and then to the network manager, with a flag saying whether the change came
 * from the network.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Services.Tiles.Layers.Abstract;
using Microsoft.Extensions.Logging;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Texture
{
    [AbsLog("")]
    public partial class TextureServiceManager : LayerServiceManager<TextureServiceManager, TextureLayerDefinition, NetworkTextureLayerData>
    {
        protected override void RegisterToNetworkUpdates()
        {
            // The same handler is removed in DeregisterFromNetworkUpdates, and the two must stay
            // paired so the handler is not left attached to the singleton.
            AbsorberNetworkSingleton<TextureServicesNetworkManager>.Instance.LayerUpdated += OnLayerUpdated;
        }

        protected override void DeregisterFromNetworkUpdates()
        {
            AbsorberNetworkSingleton<TextureServicesNetworkManager>.Instance.LayerUpdated -= OnLayerUpdated;
        }

        /// <inheritdoc cref="LayerServiceManager{TSingleton,TLayerDefinition,TNetworkLayerData}.GetLayerState"/>
        public override bool GetLayerState(string layerName)
        {
            return AbsorberNetworkSingleton<TextureServicesNetworkManager>.Instance.GetLayerState(layerName);
        }

        /// <inheritdoc cref="LayerServiceManager{TSingleton,TLayerDefinition,TNetworkLayerData}.GetLayers"/>
        public override IEnumerable<(string, bool)> GetLayers()
        {
            return AbsorberNetworkSingleton<TextureServicesNetworkManager>.Instance.GetLayers();
        }

        protected override void UpdateLayerService(IService<TextureLayerDefinition> service, bool state, bool fromNetwork)
        {
            ActiveMap.ActiveMap.Current.UpdateTextureTileLayerService(service, state);
            AbsorberNetworkSingleton<TextureServicesNetworkManager>.Instance.ToggleService(service.Definition.ServiceName, state, fromNetwork);
        }

        protected override void SyncServicesWithNetworkState()
        {
            // Returns early on the server, so only clients pull layer values from the network
            // manager.
            if (AbsorberNetworkSingleton<TextureServicesNetworkManager>.Instance.IsServer) return;

            // Sync state of layers with network state.
            AbsorberNetworkSingleton<TextureServicesNetworkManager>.Instance.ResyncLayerValues();
        }

        protected override IService<TextureLayerDefinition> GetHighestPriorityService(HashSet<IService<TextureLayerDefinition>> serviceList)
        {
            // The lowest Priority number wins. For example, if the eligible services have
            // priorities 3 and 1, the one with 1 is chosen. The result is null if no service is
            // Active with a provider other than None.
            return serviceList
                .Where(service => service.State == ServiceState.Active)
                .Where(service => service.Definition.Provider != TextureProvider.None)
                .OrderBy(service => service.Priority)
                .FirstOrDefault();
        }
    }
}
