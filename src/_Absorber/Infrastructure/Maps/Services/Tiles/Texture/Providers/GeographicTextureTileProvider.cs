using System.Threading;
using _Absorber.Core.Services.Definition;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Texture.Providers
{
    [AbsLog("")]
    public partial class GeographicTextureTileProvider : WebMercatorTextureTileProvider
    {
        /// <summary>
        /// All configuration, including MaxTileZoom and Formatter, comes from the base class built
        /// from the definition.
        /// </summary>
        public GeographicTextureTileProvider(TextureLayerDefinition definition) : base(definition)
        {
        }

        /// <inheritdoc cref="WebMercatorTextureTileProvider.GetTileData"/>
        public override async UniTask<byte[]> GetTileData(int x, int y, int z, CancellationToken cancellationToken)
        {
            // If the zoom level is beyond the supported tile zoom depth, don't attempt to fetch the tile.
            if (z > MaxTileZoom)
                return null;

            // The zoom is cast to short for the level of detail; the MaxTileZoom check above runs
            // first.
            var tile = TileOperations.ToTileId(new TilePosition(new TileLevelOfDetail((short)z), x, y));

            // Extract the texture from the tile and convert it to bytes.
            var texture = await OnlineMaps.GeographicExtractor.ExtractTexture(tile, Formatter, cancellationToken);
            // A null extracted texture maps to null bytes; otherwise the texture's raw pixel data
            // is returned as is, not encoded as an image file.
            return texture == null ? null : texture.GetRawTextureData();
        }

        /// <inheritdoc cref="WebMercatorTextureTileProvider.GetTileDataAsTexture"/>
        public override UniTask<Texture2D> GetTileDataAsTexture(int x, int y, int z, CancellationToken cancellationToken)
        {
            // If the zoom level is beyond the supported tile zoom depth, don't attempt to fetch the tile.
            if (z > MaxTileZoom)
                return UniTask.FromResult<Texture2D>(null);

            // Built the same way as in GetTileData; here the extracted texture is returned without
            // conversion, so a null result passes straight through.
            var tile = TileOperations.ToTileId(new TilePosition(new TileLevelOfDetail((short)z), x, y));

            // Extract the texture from the tile.
            return OnlineMaps.GeographicExtractor.ExtractTexture(tile, Formatter, cancellationToken);
        }
    }
}
