/*
 * Serves texture tiles for one texture layer by choosing a provider from the layer definition and
 * passing tile requests to it. Each provider's state changes are copied into the service's own
 * State. Both request methods return null without calling the provider unless that state is
 * Active.
 */
using System.Threading;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Infrastructure.Services;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Services
{
    [AbsLog("")]
    public partial class TextureTileService : ProviderLayerService<TextureLayerDefinition, ITextureTileProvider, TextureProvider>
    {
        /// <inheritdoc cref="ProviderLayerService{TDefinition,TProvider,TProviderType}.GetProvider"/>
        protected override ITextureTileProvider GetProvider(TextureProvider providerType)
        {
            var textureProvider = providerType.GetProvider(Definition);
            // Each provider built here pushes its state into the service, so the Active checks
            // below follow what the provider last reported rather than a separately tracked value.
            textureProvider.StateChanged += (state) => State = state;
            return textureProvider;
        }

        /// <summary>
        /// Get the raw texture bytes for the provided tile data.
        /// </summary>
        public async UniTask<byte[]> GetTextureTile(int x, int y, int z,
            CancellationToken cancellationToken)
        {
            return State != ServiceState.Active ? null : await LayerProvider.GetTileData(x, y, z, cancellationToken);
        }

        /// <summary>
        /// Get a <see cref="Texture2D"/> for the provided tile data.
        /// </summary>
        public async UniTask<Texture2D> GetTextureTileAsTexture(int x, int y, int z,
            CancellationToken cancellationToken)
        {
            return State != ServiceState.Active ? null : await LayerProvider.GetTileDataAsTexture(x, y, z, cancellationToken);
        }
    }
}
