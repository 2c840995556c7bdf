/*
 * Gives the generic layer-service network base a concrete vector-layer form, pairing
 * NetworkVectorLayerData entries with ActiveVectorLayerDefinition and turning the service off by
 * default. A logger is created lazily on first use. A hook at subsystem registration swaps in a
 * fresh Lazy, so static logger state from an earlier run is not carried into a new one.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers.Abstract;
using _Absorber.Core.Services.Definition;
using Absorber.Protocol;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers
{
    [AbsLog]
    public class ActiveVectorLayerServiceNetworkManager : LayerServicesNetworkManagerBase<ActiveVectorLayerServiceNetworkManager, NetworkVectorLayerData, ActiveVectorLayerDefinition>
    {
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<ActiveVectorLayerServiceNetworkManager>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private  static void OnRuntimeInitializeOnLoadMethod()
        {
            // The Lazy is replaced only if a logger was already built, because an untouched Lazy
            // still creates one on first use.
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<ActiveVectorLayerServiceNetworkManager>());
        }
        
        /// <summary>
        /// Tells the base class that this service does not start out on.
        /// </summary>
        protected override bool ServiceOnByDefault => false;
    }
}
