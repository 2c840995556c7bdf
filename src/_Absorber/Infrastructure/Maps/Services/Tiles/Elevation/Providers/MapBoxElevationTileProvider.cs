/*
 * Elevation provider that leaves fetching and decoding to its PNG base class, choosing the MapBox
 * RGB-to-elevation conversion and a fixed 256-pixel tile side.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Compute;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using Microsoft.Extensions.Logging;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers
{
    [AbsLog]
    public class MapBoxElevationTileProvider : PngElevationTileProviderBase
    {
        /// <summary>
        /// Any Resolution in the definition is ignored here.
        /// </summary>
        public override int TileResolution => 256;
        protected override RgbToElevationRequest.RequestTypes RequestType =>
            RgbToElevationRequest.RequestTypes.MapBox;
        
        public MapBoxElevationTileProvider(ElevationLayerDefinition definition) : base(definition)
        {
            
        }
    }
}
