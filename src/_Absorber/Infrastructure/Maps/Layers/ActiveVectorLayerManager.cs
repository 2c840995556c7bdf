/*
 * Connects vector layer services to the network managers. Each change of a service's state goes
 * through UpdateLayerService, which builds one feature requester per service the first time it is
 * seen and registers it with ActiveVectorNetworkManager. It then passes the enabled flag to that
 * requester and to ActiveVectorLayerServiceNetworkManager. Layer-state queries and the
 * LayerUpdated subscription all go to ActiveVectorLayerServiceNetworkManager, and only clients
 * resync their values from it.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.GeoJson.Manager.Requesters;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Maps.Services.Tiles.Layers.Abstract;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Layers
{
    [AbsLog]
    public class ActiveVectorLayerManager : LayerServiceManager<ActiveVectorLayerManager, ActiveVectorLayerDefinition,
        NetworkVectorLayerData>
    {
        /// <summary>
        /// Holds one requester per service instance. Entries are never removed here, so disabling
        /// and re-enabling a service reuses the same requester and does not register it again.
        /// </summary>
        private readonly Dictionary<ActiveVectorLayerService, ActiveVectorLayerFeatureRequester> _requesters = new();

        protected override void RegisterToNetworkUpdates()
        {
            ActiveVectorLayerServiceNetworkManager.Instance.LayerUpdated +=
                OnLayerUpdated;
        }

        protected override void DeregisterFromNetworkUpdates()
        {
            ActiveVectorLayerServiceNetworkManager.Instance.LayerUpdated -=
                OnLayerUpdated;
        }

        public override bool GetLayerState(string layerName)
        {
            return ActiveVectorLayerServiceNetworkManager.Instance.GetLayerState(layerName);
        }

        public override IEnumerable<(string, bool)> GetLayers()
        {
            return ActiveVectorLayerServiceNetworkManager.Instance.GetLayers();
        }

        protected override void UpdateLayerService(IService<ActiveVectorLayerDefinition> serviceInterface,
            bool state,
            bool fromNetwork)
        {
            // Services of any other type are ignored and trigger no network calls.
            if (serviceInterface is not ActiveVectorLayerService service)
                return;

            // The first call for a service builds its requester from the definition's URI
            // template, name, refresh delay and feature limit. It stores the requester, then
            // registers it, so later calls skip this block.
            if (!_requesters.TryGetValue(service, out var requester))
            {
                // Create a new requester for the layer
                requester = new ActiveVectorLayerFeatureRequester(
                    service.Definition.UriTemplate,
                    service.Definition.ServiceName,
                    service.Definition.RefreshDelay,
                    service.Definition.MaxVisibleFeatures);
                requester.AwakeInjection();
                _requesters[service] = requester;
                // This is set on creation whatever the incoming state is; the state argument is
                // applied to the requester below.
                service.State = ServiceState.Enabled;

                Logger.Debug(this, $"Registering Active Vector Layer {requester.LayerName}");

                // Register the requester with the network manager
                ActiveVectorNetworkManager.Instance
                    .RegisterLayer(requester);
            }

            // Runs for new and existing requesters alike. The fromNetwork flag is passed through
            // unchanged to ToggleService.
            Logger.Debug(this, $"Setting Active Vector Layer Enabled to {state}");
            // Update the requester
            ActiveVectorNetworkManager.Instance.UpdateRequesterStatus(requester,
                state);

            // Update the layer state
            ActiveVectorLayerServiceNetworkManager.Instance
                .ToggleService(serviceInterface.Definition.ServiceName, state, fromNetwork);
        }

        protected override void SyncServicesWithNetworkState()
        {
            // The server holds the layer values, so it returns here and only clients ask for a
            // resync.
            if (AbsorberNetworkSingleton<ActiveVectorLayerServiceNetworkManager>.Instance.IsServer) return;

            ActiveVectorLayerServiceNetworkManager.Instance.ResyncLayerValues();
        }

        private static ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ActiveVectorLayerManager>());

        /// <summary>
        /// In Unity this runs at the start of each play session, before scenes load. It replaces
        /// the Lazy only if a logger was already made, so a logger cached in static state from an
        /// earlier run is not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<ActiveVectorLayerManager>());
        }
    }
}
