/*
 * Sets up the shared PNG elevation tile provider for Terrarium-encoded tiles. This class adds no
 * request or decoding code of its own. It only supplies a 256-sample tile size, the Terrarium
 * RGB-to-elevation request type and a default maximum zoom of 15.
 */
using System;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Compute;
using _Absorber.Core.Services.Definition;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Providers
{
    [AbsLog]
    public class TerrariumElevationProvider : PngElevationTileProviderBase
    {
        static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<TerrariumElevationProvider>());
        static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Unity runs this when play starts; a logger left from a previous run is replaced so
            // the next access builds a new one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<TerrariumElevationProvider>());
            }
        }

        /// <summary>
        /// Each tile decodes to 256×256 samples.
        /// </summary>
        public override int TileResolution => 256;
        protected override RgbToElevationRequest.RequestTypes RequestType => RgbToElevationRequest.RequestTypes.Terrarium;
        /// <summary>
        /// Used as the maximum zoom level unless the layer sets its own.
        /// </summary>
        protected override int DefaultMaxZoom => 15;

        public TerrariumElevationProvider(ElevationLayerDefinition definition) : base(definition)
        {
        }
    }
}
