/*
 * Base classes for services that choose their working provider from an enum value in their
 * definition. On initialization a service resolves its provider through the abstract GetProvider,
 * then sets its state from the definition's access flags and the current network role. Changes to
 * that state are reported through StateChanged. The second class resolves a sub-provider as well,
 * after the base initialization has run.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Threading;
using Unity.Netcode;
using UnityEngine;
using IService = _Absorber.Core.Services.Abstract.IService;
using IServiceProvider = _Absorber.Core.Services.Definition.IServiceProvider;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Abstract
{
    [AbsLog]
    public abstract class ProviderLayerService<TLayerDefinition, TLayerProvider, TProviderType> : BaseService<TLayerDefinition>
        where TLayerDefinition : ProviderLayerDefinition<TProviderType>
        where TLayerProvider : IServiceProvider
        where TProviderType : System.Enum
    {
        /// <summary>
        /// Derived classes map the enum value to a provider instance. The result is stored in
        /// LayerProvider as it is, so it may be null.
        /// </summary>
        protected abstract TLayerProvider                              GetProvider(TProviderType providerType);
        public            TLayerProvider                               LayerProvider { get; private set; }

        private ServiceState _state;

        public override ServiceState State
        {
            get => _state;
            set
            {
                // The guard means StateChanged fires only on a real change. Setting Ready twice
                // raises the event once.
                if (value == _state) return;

                _state = value;
                StateChanged?.Invoke(Definition, _state);
            }
        }

        public override event Action<ServiceDefinition, ServiceState> StateChanged;

        public override UniTask InitializeService(TLayerDefinition definition, CancellationToken token = default)
        {
            Logger.ZLogInformation($"Loading LayerProvider {typeof(TLayerProvider)} of type {typeof(TProviderType)}: {definition.ServiceName}");
            base.InitializeService(definition, token);
            // The provider is resolved before the state is set, so listeners that react to Ready
            // already see LayerProvider assigned.
            LayerProvider = GetProvider(definition.Provider);

            // HasFlag needs every bit of the combined value to be present in ServiceAccess. On a
            // host both ClientOnly and ServerOnly are required, so a definition with only
            // ClientOnly ends up Unavailable there.
            var layerProvidersReady = definition.ServiceAccess.HasFlag((NetworkManager.Singleton.IsClient ? ServiceAccessType.ClientOnly : ServiceAccessType.None)
                                                                     | (NetworkManager.Singleton.IsServer ? ServiceAccessType.ServerOnly : ServiceAccessType.None));
            State = layerProvidersReady
                        ? ServiceState.Ready
                        : ServiceState.Unavailable;

            return UniTask.CompletedTask;
        }

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ProviderLayerService<TLayerDefinition, TLayerProvider, TProviderType>>());

        /// <summary>
        /// Static fields keep their values when play mode starts without a domain reload. A logger
        /// that has already been created is therefore replaced, so it is fetched again at subsystem
        /// registration.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<ProviderLayerService<TLayerDefinition, TLayerProvider, TProviderType>>());
        }
    }

    /// <summary>
    /// Adds a second provider, picked from the definition's SubProvider1 value.
    /// </summary>
    public abstract class ProviderLayerService<TLayerDefinition, TLayerProvider, TProviderType, TSubLayerProvider, TSubProviderType> : ProviderLayerService<TLayerDefinition, TLayerProvider, TProviderType>
        where TLayerDefinition : MultiProviderLayerDefinition<TProviderType, TSubProviderType>
        where TLayerProvider : IServiceProvider
        where TProviderType : System.Enum
        where TSubLayerProvider : IServiceProvider
        where TSubProviderType : System.Enum
    {
        protected abstract TSubLayerProvider                              GetSubProvider(TSubProviderType providerType);
        public            TSubLayerProvider                               SubLayerProvider { get; private set; }

        public override UniTask InitializeService(TLayerDefinition definition, CancellationToken token = default)
        {
            base.InitializeService(definition, token);
            // This runs after the base method has already set State. StateChanged listeners can
            // therefore observe Ready before SubLayerProvider is assigned.
            SubLayerProvider = GetSubProvider(definition.SubProvider1);

            return UniTask.CompletedTask;
        }
    }
}
