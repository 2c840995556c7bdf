/*
 * Loads a catalog of child service definitions and turns each one into a registered tile service.
 * InitializeService stores the definition and lets LoadProvider set CatalogProvider. It then asks
 * that provider for the child definitions. Each child is initialized and registered with
 * ServiceLocator one at a time.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Abstract
{
    [AbsLog]
    public abstract class ServiceCatalog<TCatalogDefinition, TServiceDefinition, TServiceLayerType>
        : IServiceCatalog<TCatalogDefinition, TServiceDefinition, TServiceLayerType>
        where TCatalogDefinition : CatalogDefinition<TServiceLayerType>
        where TServiceDefinition : ServiceDefinition
        where TServiceLayerType : Enum
    {
        public ICatalogProvider<TServiceDefinition> CatalogProvider { get; protected set; }

        protected abstract void LoadProvider(TCatalogDefinition definition);

        public virtual TCatalogDefinition Definition { get; set; }

        public abstract event Action<ServiceDefinition, ServiceState> StateChanged;

        public ServiceState State { get; set; }

        public virtual async UniTask InitializeService(TCatalogDefinition definition, CancellationToken token = default)
        {
            Definition = definition;
            // Derived classes are expected to set CatalogProvider here. If it stays null,
            // initialization ends quietly with no children.
            LoadProvider(definition);

            if (CatalogProvider == null)
                return;

            var definitions = await CatalogProvider.GetCatalogServices(token);
            if (definitions is null)
                return;

            foreach (var child in definitions)
            {
                // Null entries are skipped and do not use up a priority number.
                if (child is null) continue;

                try
                {
                    // Every child becomes a TextureTileService, whatever TServiceDefinition is.
                    // The counter is incremented before initialization, so if the second of three
                    // children fails, the registered ones get priorities 0 and 2.
                    var service = new TextureTileService() { Priority = _childrenPriority++ };
                    await ((IService)service).InitializeService(child, token);
                    // Registration happens only after initialization succeeds. A child that throws
                    // is logged and skipped, and the loop moves on.
                    ServiceLocator.Register(child, service);
                }
                catch (Exception e)
                {
                    Logger.ZLogError($"{e}");
                }
            }
        }

        public                                 int    Priority { get; set; }
        /// <summary>
        /// Kept per instance and never reset, so calling InitializeService again continues
        /// numbering from where the last call stopped.
        /// </summary>
        private                                int    _childrenPriority;

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ServiceCatalog<TCatalogDefinition, TServiceDefinition, TServiceLayerType>>());

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<ServiceCatalog<TCatalogDefinition, TServiceDefinition, TServiceLayerType>>());
        }
    }
}
