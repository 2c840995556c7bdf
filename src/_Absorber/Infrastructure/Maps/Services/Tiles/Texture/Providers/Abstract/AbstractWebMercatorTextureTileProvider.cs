/*
 * Base for tile sources that fetch tiles by x, y and z from a URL a subclass builds in FormatUrl.
 * An optional MaxZoom entry in the layer definition caps the zoom served; above it, both fetch
 * methods return null without making a request. GetTileData returns raw bytes through a fresh
 * DnsHttpClient per call and reports authorization failures through StateChanged.
 * GetTileDataAsTexture decodes through the shared AbsHttpClient instead, and both turn failures
 * and exceptions into null.
 */
using System;
using System.Net;
using System.Net.Http;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Maps.Tiles.Texture;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Threading;
using _Absorber.Core.HttpClient;
using _Absorber.Core.Maps.Tiles;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Core.Utility.UriTemplate;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Texture.Providers.Abstract
{
    public abstract class AbstractWebMercatorTextureTileProvider : ITextureTileProvider
    {
        private const string MaxZoomDataKey = "MaxZoom";

        /// <summary>
        /// Highest z served, or int.MaxValue when no positive MaxZoom is given. Example: MaxZoom 18
        /// serves z 0 to 18 and returns null for z 19.
        /// </summary>
        protected readonly int MaxTileZoom;

        protected AbstractWebMercatorTextureTileProvider(TextureLayerDefinition definition)
        {
            //Attempt to set the zoom cap from the definition, otherwise use auto
            int? maxLod = null;
            if (definition.Data?.TryGetValue(MaxZoomDataKey, out var maxLodToken) ?? false)
            {
                maxLod = maxLodToken.ToObject<int>();
                // Zero or negative values fall through to no cap.
                if (maxLod is > 0)
                {
                    MaxTileZoom = maxLod.Value;
                    return;
                }
            }

            MaxTileZoom = int.MaxValue;
        }

        public virtual async UniTask<byte[]> GetTileData(int x, int y, int z, CancellationToken cancellationToken)
        {
            // Every exception, cancellation included, ends as null, so callers never see a throw
            // from this method.
            try
            {
                if (z > MaxTileZoom)
                {
                    return null;
                }

                var url = FormatUrl(x, y, z);
                if (string.IsNullOrEmpty(url))
                {
                    return null;
                }

                using var handler = new HttpClientHandler();
                handler.ClientCertificateOptions = ClientCertificateOption.Manual;

                using var client = new DnsHttpClient(handler);
                var result = await client.GetAsync(url, cancellationToken);
                if (result == null)
                {
                    return null;
                }

                // 401 and 403 raise StateChanged(Error) before returning null; other failing codes
                // return null without an event.
                switch (result.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                    case HttpStatusCode.Forbidden:
                    {
                        StateChanged?.Invoke(ServiceState.Error);
                        return null;
                    }
                }

                if (result is { IsSuccessStatusCode: false })
                {
                    return null;
                }

                return await result.Content.ReadAsByteArrayAsync();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the tile URL for x, y and z; null or empty means there is no tile and no request
        /// is made.
        /// </summary>
        protected abstract string FormatUrl(int x, int y, int z);

        /// <summary>
        /// Uses the same zoom and URL checks as GetTileData, but fetching and decoding go through
        /// the shared AbsHttpClient, and this path raises no StateChanged itself.
        /// </summary>
        public virtual async UniTask<Texture2D> GetTileDataAsTexture(int x, int y, int z, CancellationToken cancellationToken)
        {
            try
            {
                if (z > MaxTileZoom)
                {
                    return null;
                }

                var url = FormatUrl(x, y, z);
                if (string.IsNullOrEmpty(url))
                {
                    return null;
                }

                var texture = await _Absorber.Core.Managers.HttpClient.AbsHttpClient.GetClient().GetAsTexture(url, cancellationToken);
                // Unity's overloaded == treats a destroyed Texture2D as null, so in that case a
                // real null is returned.
                return texture != null ? texture : null;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        public virtual event Action<ServiceState> StateChanged;
    }
}
