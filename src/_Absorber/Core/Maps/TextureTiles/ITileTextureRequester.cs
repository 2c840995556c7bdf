/*
 * Fetches one texture for a geographic area, given either as a bounding box or as bottom-left and
 * top-right corners, using settable request settings. Only the corner overload has a default
 * token, and that default never cancels.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using UnityEngine;

namespace _Absorber.Core.Maps.TextureTiles
{
    public interface ITileTextureRequester
    {
        TextureTileRequestSettings Settings { get; set; }

        UniTask<Texture2D> GetTileForCoordinates(GeoBoundingBox boundingBox, CancellationToken token);
        UniTask<Texture2D> GetTileForCoordinates(LatLon bottomLeft, LatLon topRight, CancellationToken token = new());
    }
}
