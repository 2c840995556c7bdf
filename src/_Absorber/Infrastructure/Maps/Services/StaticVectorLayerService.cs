/*
 * Static vector layer service whose behaviour comes from VectorLayerServiceBase for
 * StaticVectorLayerDefinition; the class itself adds only its own lazily created logger.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using JetBrains.Annotations;

namespace _Absorber.Infrastructure.Maps.Services
{
    [UsedImplicitly]
    [AbsLog]
    public class StaticVectorLayerService : VectorLayerServiceBase<StaticVectorLayerDefinition>
    {
        #region Logger
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(ZLog.GetLogger<StaticVectorLayerService>);

        /// <summary>
        /// Unity calls this at subsystem registration, before scene load; replacing an
        /// already-created Lazy makes the next Logger read ask ZLog for a new logger instead of
        /// reusing the old one.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only recreate the logger if it was already created (i.e., after a domain reload)
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<StaticVectorLayerService>);
        }
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        #endregion
    }
}
