/*
 * Generic base that manages the layer services of one definition type and keeps them in step with
 * a networked layer list. At Start, InitializeServices waits for the services loader and collects
 * every service of TDefinition. It adds each one not marked Disable in the off state and waits up
 * to five seconds for all of them to be Running. It then switches the highest-priority running
 * service to its OnByDefault state and sets IsInit. Derived classes supply the network
 * subscription, the layer state queries and the actual switching in UpdateLayerService, and
 * network list changes come back in through OnLayerUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Layers.Abstract
{
    [AbsLog]
    public abstract class LayerServiceManager<T, TDefinition, TStruct> : AbsorberManager<T>
        where T : SerializedMonoBehaviour
        where TDefinition : ServiceDefinition
        where TStruct : Managers.Network.Maps.Layers.Abstract.INetworkLayerData
    {
        /// <summary>
        /// Holds only services added during initialization; ToggleService can find nothing else.
        /// </summary>
        private readonly HashSet<IService<TDefinition>> _services = new();

        /// <summary>
        /// Wait time for a service to become available.
        /// </summary>
        private TimeSpan _availabilityTimeout = TimeSpan.FromMilliseconds(5000);

        protected LayerServiceManager()
        {
        }

        /// <summary>
        /// Stays false until InitializeServices ends, including the case where no service is
        /// running.
        /// </summary>
        public bool IsInit { get; private set; }

        /// <summary>
        /// Re-evaluated on each enumeration; for example, layers [("A", true), ("B", false)] yield
        /// only "A".
        /// </summary>
        public IEnumerable<string> ActiveLayersNames => GetLayers().Where(layer => layer.Item2).Select(layer => layer.Item1);

        private void Start()
        {
            // Not awaited, so Start returns at once. Unity runs OnEnable before Start, so the
            // network subscription is already in place.
            InitializeServices().Forget();
        }

        protected virtual void OnEnable()
        {
            RegisterToNetworkUpdates();
        }

        protected virtual void OnDisable()
        {
            DeregisterFromNetworkUpdates();
        }

        #region Delegates

        public event Action<string, bool> LayerAdded;
        public event Action<string, bool> LayerUpdated;

        #endregion

        #region Core

        /// <summary>
        /// Picks the running service with the lowest Priority value, or null when none is running.
        /// </summary>
        protected virtual IService<TDefinition> GetHighestPriorityService(HashSet<IService<TDefinition>> serviceList)
        {
            return serviceList.Where(service => service.State == ServiceState.Running)
                .OrderBy(service => service.Priority).FirstOrDefault();
        }

        private async UniTask InitializeServices()
        {
            IsInit = false;
            await ServicesLoader.AwaitServicesLoaded();
            var services = ServiceLocator.GetByType<TDefinition>(service => service.Priority)
                .ToArray();
            // Wait for the services to be resumed
            var resolveTask = new UniTask[services.Length];
            for (var i = 0; i < services.Length; i++)
            {
                var service = services[i];
                // Disabled services are neither added nor waited for; their slot stays a default
                // UniTask, which counts as completed.
                if (service.Definition.ServiceAccess ==
                    ServiceAccessType.Disable) continue;
                // Each wait ends when the service is Running or when the timeout passes, without
                // throwing. Because the waits run together, a service that never starts delays
                // init by about five seconds at most.
                resolveTask[i] = UniTask.WaitUntil(() => service.State == ServiceState.Running)
                    .TimeoutWithoutException(
                        _availabilityTimeout);
                // Every service starts switched off; fromNetwork is true only when not running
                // headless.
                AddLayerService(service, false, !PlatformUtils.IsRunningHeadless);
            }

            // Awaiting the array waits for all the waits together.
            await resolveTask;
            
            // Highest priority not disabled      
            var highestPriorityService = GetHighestPriorityService(_services);
            
            // With no running service, initialization ends without switching anything on.
            if (highestPriorityService == null)
            {
                IsInit = true;
                return;
            }
                
            // The default state is applied twice through the derived UpdateLayerService, first as
            // a local change and then as one marked as from the network.
            UpdateLayerService(highestPriorityService, highestPriorityService.Definition.OnByDefault, false);
            UpdateLayerService(highestPriorityService, highestPriorityService.Definition.OnByDefault, true);
            IsInit = true;
        }

        private void AddLayerService(IService<TDefinition> activeService, bool state, bool fromNetwork)
        {
            // The service is switched before it joins _services.
            UpdateLayerService(activeService, state, fromNetwork);
            _services.Add(activeService);
        }

        public void ToggleService(string serviceName, bool state, bool fromNetwork)
        {
            // Toggles arriving before initialization finishes are dropped, and lookup uses the
            // first service with a matching ServiceName.
            if (!IsInit) return;
            var service = _services.FirstOrDefault(service => service.Definition.ServiceName == serviceName);
            if (service == null) return;
            if (service.Definition.ServiceAccess == ServiceAccessType.Disable)
                return;
            UpdateLayerService(service, state, fromNetwork);
        }

        #endregion

        #region Network

        protected abstract void RegisterToNetworkUpdates();
        protected abstract void DeregisterFromNetworkUpdates();

        /// <summary>
        /// A layer entry changed in the network list: the matching service is switched as a change
        /// that came from the network, and listeners of LayerUpdated are told.
        /// </summary>
        protected void OnLayerUpdated(NetworkListEvent<TStruct> changeEvent)
        {
            // ToggleService runs before LayerUpdated listeners are told. Listeners are told even
            // when the toggle was ignored because init had not finished or no service matched.
            var layerName = changeEvent.Value.Name.ToString();
            ToggleService(layerName, changeEvent.Value.State, true);
            LayerUpdated?.Invoke(layerName, changeEvent.Value.State);
        }

        #endregion

        #region Abstract

        [CanBeNull] public abstract bool GetLayerState(string layerName);
        public abstract IEnumerable<(string, bool)> GetLayers();

        protected abstract void UpdateLayerService(IService<TDefinition> service, bool state, bool fromNetwork);
        protected abstract void SyncServicesWithNetworkState();

        #endregion

        #region Logging

        /// <inheritdoc cref="Logger"/>

        private static Lazy<ILogger> _loggerLazy =
            new(() => ZLog.GetLogger<LayerServiceManager<T, TDefinition, TStruct>>());

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LayerServiceManager<T, TDefinition, TStruct>>());
        }

        #endregion
    }
}
