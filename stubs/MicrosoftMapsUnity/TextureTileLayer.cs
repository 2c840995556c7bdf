// Stand-in for the Bing Maps SDK's Microsoft.Maps.Unity.TextureTileLayer (map SDK): a map layer component that supplies one texture per tile.
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Geospatial;
using UnityEngine;

namespace Microsoft.Maps.Unity
{
    public abstract class TextureTileLayer : MonoBehaviour
    {
        [SerializeField] [Range(0, 1)] private float _opacity = 1f;

        public float Opacity
        {
            get => _opacity;
            set => _opacity = Mathf.Clamp01(value);
        }

        public abstract Task<TextureTile> GetTexture(TileId tileId, CancellationToken cancellationToken = default);
    }
}
