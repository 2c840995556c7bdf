/*
 * Texture variant of ServiceLayerMenuBase: its overrides read texture layer names and states from
 * TextureServiceManager, forward toggles to it, and subscribe to its LayerAdded and LayerUpdated
 * events under the "Texture" group name.
 */
using System.Collections.Generic;
using _Absorber.App.Components.UI.Menu.Layers.Abstract;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Maps.Services.Tiles.Layers.Abstract;
using _Absorber.Infrastructure.Maps.Services.Tiles.Texture;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace _Absorber.App.Components.UI.Menu.Layers
{
    [AbsLog]
    public class TextureLayerMenu : ServiceLayerMenuBase<TextureLayerDefinition>
    {
        protected override string LayerGroupName => "Texture";

        protected override void RegisterToUpdates()
        {
            MonoBehaviourSingleton<TextureServiceManager>.Instance.LayerAdded += OnLayerAdded;
            MonoBehaviourSingleton<TextureServiceManager>.Instance.LayerUpdated += OnLayerUpdated;
        }

        protected override void WithdrawFromUpdates()
        {
            // Removes the same two handlers RegisterToUpdates adds, so the two methods must stay
            // symmetric.
            MonoBehaviourSingleton<TextureServiceManager>.Instance.LayerAdded -= OnLayerAdded;
            MonoBehaviourSingleton<TextureServiceManager>.Instance.LayerUpdated -= OnLayerUpdated;
        }

        /// <summary>
        /// Waits for the texture network manager to spawn, then for TextureServiceManager to report
        /// IsInit; both waits are cancelled if this object is destroyed.
        /// </summary>
        protected override async UniTask WaitForNetworkManager()
        {
            await UniTask.WaitUntil(() => AbsorberNetworkSingleton<TextureServicesNetworkManager>.Instance.IsSpawned,
                cancellationToken: destroyCancellationToken);
            await UniTask.WaitUntil(() => MonoBehaviourSingleton<TextureServiceManager>.Instance.IsInit,
                cancellationToken: destroyCancellationToken);
        }

        /// <summary>
        /// Each tuple pairs a layer name with its state as TextureServiceManager reports it.
        /// </summary>
        protected override IEnumerable<(string, bool)> GetLayers() =>
            MonoBehaviourSingleton<TextureServiceManager>.Instance.GetLayers();

        /// <summary>
        /// The fromNetwork flag is forwarded as given; this class never sets it itself.
        /// </summary>
        protected override void UpdateNetworkLayerEntry(string layerName, bool layerState, bool fromNetwork) =>
            MonoBehaviourSingleton<TextureServiceManager>.Instance.ToggleService(layerName, layerState,
                fromNetwork);

        protected override bool GetNetworkLayerState(string layerName) =>
            MonoBehaviourSingleton<TextureServiceManager>.Instance.GetLayerState(layerName);
    }
}
