/*
 * Connects the generic layer-service base to the elevation layers and their network singleton.
 * Enabling and disabling the component subscribes and unsubscribes the base OnLayerUpdated handler
 * on the elevation network manager. Layer states and layer lists are read straight from that
 * manager, with nothing cached here. Switching a service first updates the active map's elevation
 * tile layer, then forwards the toggle to the network manager. Choosing the default service skips
 * any provider set to None, and only clients ask the network manager to resync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Maps.Services.Tiles.Layers.Abstract;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;
using Object = UnityEngine.Object;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation
{
    [AbsLog]
    public class ElevationServiceManager : LayerServiceManager<ElevationServiceManager, ElevationLayerDefinition,
        NetworkElevationLayerData>
    {
        /// <summary>
        /// Called from the base OnEnable, so changes to the networked layer list reach
        /// ToggleService through OnLayerUpdated.
        /// </summary>
        protected override void RegisterToNetworkUpdates()
        {
            AbsorberNetworkSingleton<ElevationServicesNetworkManager>.Instance.LayerUpdated += OnLayerUpdated;
        }

        /// <summary>
        /// Called from the base OnDisable; each OnEnable adds one subscription, so without this
        /// removal a re-enabled component would handle every network change twice.
        /// </summary>
        protected override void DeregisterFromNetworkUpdates()
        {
            AbsorberNetworkSingleton<ElevationServicesNetworkManager>.Instance.LayerUpdated -= OnLayerUpdated;
        }

        [CanBeNull]
        public override bool GetLayerState(string layerName)
        {
            return AbsorberNetworkSingleton<ElevationServicesNetworkManager>.Instance.GetLayerState(layerName);
        }

        public override IEnumerable<(string, bool)> GetLayers()
        {
            return AbsorberNetworkSingleton<ElevationServicesNetworkManager>.Instance.GetLayers();
        }

        protected override void UpdateLayerService(IService<ElevationLayerDefinition> service, bool state,
            bool fromNetwork)
        {
            // The map is updated before the network manager hears of the change, and fromNetwork
            // is passed on unchanged.
            ActiveMap.ActiveMap.Current.UpdateElevationTileLayerService(service, state);
            AbsorberNetworkSingleton<ElevationServicesNetworkManager>.Instance.ToggleService(
                service.Definition.ServiceName, state, fromNetwork);
        }

        protected override void SyncServicesWithNetworkState()
        {
            // On the server this returns at once; only clients call ResyncLayerValues.
            if (AbsorberNetworkSingleton<ElevationServicesNetworkManager>.Instance.IsServer) return;
            AbsorberNetworkSingleton<ElevationServicesNetworkManager>.Instance.ResyncLayerValues();
        }

        protected override IService<ElevationLayerDefinition> GetHighestPriorityService(
            HashSet<IService<ElevationLayerDefinition>> serviceList)
        {
            // The lowest Priority value wins among running services whose provider is not None,
            // and the result is null if none qualify. For example, with running services of
            // priority 1 (provider None) and priority 2, the priority 2 service is chosen.
            return serviceList.Where(service => service.State == ServiceState.Running).Where(service =>
                    service.Definition.Provider !=
                    Core.Maps.Tiles.Elevation.ElevationProvider.None)
                .OrderBy(service => service.Priority)
                .FirstOrDefault();
        }

        #region Logging

        /// <inheritdoc cref="Logger" />

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ElevationServiceManager>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// A logger created in an earlier play session is dropped here, so a fresh one is made on
        /// next use when static state survives between runs.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ElevationServiceManager>());
        }

        #endregion
    }
}
