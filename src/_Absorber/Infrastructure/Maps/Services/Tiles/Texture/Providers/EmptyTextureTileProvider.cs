/*
 * Provides a texture tile provider that has no tiles. Both request methods complete at once with
 * null, so callers get the same result as they would for a missing tile.
 */
using System;
using System.Threading;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Services.Abstract;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Texture.Providers
{
    public class EmptyTextureTileProvider : ITextureTileProvider
    {
        /// <summary>
        /// This class never raises the event, so a service subscribed to it sees no state change
        /// from this provider.
        /// </summary>
        public event Action<ServiceState> StateChanged;

        /// <inheritdoc cref="ITextureTileProvider.GetTileData"/>
        public UniTask<byte[]> GetTileData(int x, int y, int z, CancellationToken cancellationToken)
        {
            // Return no tile.
            return UniTask.FromResult<byte[]>(null);
        }

        /// <inheritdoc cref="ITextureTileProvider.GetTileDataAsTexture"/>
        public UniTask<Texture2D> GetTileDataAsTexture(int x, int y, int z, CancellationToken cancellationToken)
        {
            // Return no tile.
            return UniTask.FromResult<Texture2D>(null);
        }
    }
}
