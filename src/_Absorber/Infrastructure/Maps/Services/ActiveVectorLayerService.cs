/*
 * Serves the active vector layer definition without doing any work of its own. Initialization
 * completes at once, and nothing in the class changes State or raises StateChanged. Definition,
 * State and Priority are plain settable properties, so the owner of the service must fill them in.
 * A per-class logger is created on first use.
 */
using System;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using System.Threading;
using _Absorber.Core.Services;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using Microsoft.Extensions.Logging;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Infrastructure.Maps.Services
{
    /// <inheritdoc />
    [AbsLog("")]
    public class ActiveVectorLayerService : IService<ActiveVectorLayerDefinition>
    {
        public ActiveVectorLayerDefinition Definition { get; set; }
        public ServiceState State { get; set; }
        public int Priority { get; set; }

        public event Action<ServiceDefinition, ServiceState> StateChanged;


        /// <summary>
        /// Completes synchronously and ignores both the definition and the token, so Definition is
        /// not set by this call.
        /// </summary>
        public UniTask InitializeService(ActiveVectorLayerDefinition definition, CancellationToken token) => UniTask.CompletedTask;


        #region Logging
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<ActiveVectorLayerService>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // The Lazy is swapped out only if it has already produced a logger, so a play session
            // that starts with static fields kept alive asks ZLog for a fresh logger instead of
            // reusing the old one.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ActiveVectorLayerService>());
        }

        #endregion
    }
}
