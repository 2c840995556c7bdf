/*
 * Texture layer service manager whose behavior comes from the generic base over
 * NetworkTextureLayerData and TextureLayerDefinition. This type adds only its own logger and picks
 * service index 1 as its default.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers.Abstract;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers
{
    // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
    [AbsLog]
    public class TextureServicesNetworkManager : LayerServicesNetworkManagerBase<TextureServicesNetworkManager,
        NetworkTextureLayerData,TextureLayerDefinition>
    {
        #region Static Vars

        /// <summary>
        /// The logger is created lazily, on first use.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<TextureServicesNetworkManager>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at the start of each play session; a lazy that already produced a logger is
            // replaced so the logger is fetched again.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<TextureServicesNetworkManager>);
        }

        #endregion
        
        /// <summary>
        /// This overrides the default service position that the base class reads.
        /// </summary>
        protected override int DefaultServiceIndex => 1;
    }
}
