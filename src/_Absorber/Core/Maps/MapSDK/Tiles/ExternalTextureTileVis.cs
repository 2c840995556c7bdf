/*
 * Supplies a single-pixel RGBA texture for each tile the map asks for, so every tile is drawn as
 * one flat colour. Tiles listed in visTileId are coloured by the last character of their key, and
 * all others get a near-black pixel. The alpha of both comes from the layer's Opacity.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Geospatial;
using Microsoft.Maps.Unity;
using UnityEngine;
using UnityEngine.TestTools;

namespace _Absorber.Core.Maps.MapSDK.Tiles
{
    [ExcludeFromCoverage]
    public class ExternalTextureTileVis : TextureTileLayer
    {
        [SerializeField]
        private string[] visTileId = new string[] { };

        public override Task<TextureTile?> GetTexture(TileId tileId, CancellationToken cancellationToken = default)
        {
            var key = tileId.ToKey();
            key = key.Substring(key.Length - 1);
            // Opacity is scaled and then truncated, e.g. 0.5 gives (byte)127.5 = 127.
            var alpha = (byte)(Opacity * 255);
            var rgba = new byte[] { 1, 1, 1, alpha };
            foreach (var customTile in visTileId.Select(x => TileId.Parse(x)).ToArray())
            {
                if (tileId == customTile)
                {
                    rgba = key switch
                    {
                        "0" => new byte[] { 0, 255, 0, alpha },
                        "1" => new byte[] { 0, 0, 255, alpha },
                        "2" => new byte[] { 255, 128, 0, alpha },
                        "3" => new byte[] { 255, 255, 0, alpha },
                        _ => rgba
                    };
                }
            }

            return Task.FromResult<TextureTile?>(TextureTile.FromRawData(TextureFormat.RGBA32, 1, 1, rgba));
        }
    }
}
