/*
 * Serves tiles whose URLs come from a fixed template and API key, with no session step. The
 * constructor builds the formatter once and logs an example request at tile 0,0,0. The sealed
 * FormatUrl fills in x, y and z, while the base class's tile methods are left unchanged.
 * StateChanged is declared but never raised here.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Tiles.Texture.Providers.Abstract;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Texture.Providers
{
    [AbsLog]

    /// <summary>
    /// Defines a TextureProvider service for Web Mercator maps.
    /// </summary>
    public class WebMercatorTextureTileProvider : AbstractWebMercatorTextureTileProvider
    {
        /// <summary>
        /// Readonly and set in the constructor, so it exists for every call to FormatUrl.
        /// </summary>
        protected readonly MercatorUrlTemplateFormatter Formatter;

        public WebMercatorTextureTileProvider(TextureLayerDefinition definition) : base(definition)
        {
            Formatter = new MercatorUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);
            var requestType = Formatter.FormatExample(0, 0, 0);
            Logger.ZLogInformation($"[Services] {definition.ServiceName}'s service requesting with {requestType}");
        }

        /// <summary>
        /// Sealed so that subclasses cannot change how tile URLs are built.
        /// </summary>
        protected sealed override string FormatUrl(int x, int y, int z)
        {
            return Formatter.Format(x, y, z);
        }

        public override event Action<Core.Services.Abstract.ServiceState> StateChanged;

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<WebMercatorTextureTileProvider>());

        /// <summary>
        /// Replaces a logger from a previous play session on each entry to play mode, including
        /// when domain reload is off.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<WebMercatorTextureTileProvider>());
            }
        }
    }
}
