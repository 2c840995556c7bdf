/*
 * Binds the vector layer service base to ExternalVectorLayerDefinition and adds no behaviour of
 * its own beyond a per-class logger. The logger is created on first use. If one was already made,
 * it is replaced with a fresh Lazy at subsystem registration, so a later play session gets a new
 * logger from ZLog.
 */
using System;
using _Absorber.Core.Services.Definition;
using JetBrains.Annotations;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using Microsoft.Extensions.Logging;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Infrastructure.Maps.Services
{
    /// <inheritdoc />
    [AbsLog("")]
    [UsedImplicitly]
    public class ExternalVectorLayerService :  VectorLayerServiceBase<ExternalVectorLayerDefinition>
    {
        #region Logging
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<ExternalVectorLayerService>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ExternalVectorLayerService>());
        }

        #endregion
    }
}
