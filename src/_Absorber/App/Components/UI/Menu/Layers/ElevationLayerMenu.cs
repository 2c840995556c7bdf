/*
 * Connects the generic service layer menu to the elevation service manager singleton. It
 * subscribes to and unsubscribes from the manager's layer-added and layer-updated events, and
 * lists the manager's layers as name/state pairs. It also forwards toggles and state queries to
 * the manager. WaitForNetworkManager completes only once the elevation network manager is spawned
 * and the service manager reports it is initialized. A lazily built logger is rebuilt at subsystem
 * registration so that stale static state does not carry into the next play session.
 */
using System;
using System.Collections.Generic;
using _Absorber.App.Components.UI.Menu.Layers.Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation;
using _Absorber.Infrastructure.Maps.Services.Tiles.Layers.Abstract;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Layers
{
    [AbsLog]
    public class ElevationLayerMenu : ServiceLayerMenuBase<ElevationLayerDefinition>
    {
        /// <summary>
        /// Lazy means the logger is fetched from ZLog on the first read of Logger, not when the
        /// class is loaded.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ElevationLayerMenu>());

        protected override string LayerGroupName => "Elevation";

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at subsystem registration, before any scene loads. With domain reload disabled,
        /// static fields survive between play sessions, so a logger that was already created is
        /// swapped for a fresh Lazy. A Lazy that was never read is left as it is.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ElevationLayerMenu>());
        }

        /// <summary>
        /// The handlers are the same method groups used in WithdrawFromUpdates, so the -= calls
        /// there remove exactly what is added here.
        /// </summary>
        protected override void RegisterToUpdates()
        {
            MonoBehaviourSingleton<ElevationServiceManager>.Instance.LayerAdded += OnLayerAdded;
            MonoBehaviourSingleton<ElevationServiceManager>.Instance.LayerUpdated += OnLayerUpdated;
        }

        protected override void WithdrawFromUpdates()
        {
            MonoBehaviourSingleton<ElevationServiceManager>.Instance.LayerAdded -= OnLayerAdded;
            MonoBehaviourSingleton<ElevationServiceManager>.Instance.LayerUpdated -= OnLayerUpdated;
        }

        /// <summary>
        /// The two waits run in order: network spawn first, then manager initialization. Both use
        /// destroyCancellationToken, so if the menu is destroyed first the wait is cancelled and
        /// throws instead of hanging.
        /// </summary>
        protected override async UniTask WaitForNetworkManager()
        {
            await UniTask.WaitUntil(() => ElevationServicesNetworkManager.Instance.IsSpawned, cancellationToken: destroyCancellationToken);
            await UniTask.WaitUntil(() => MonoBehaviourSingleton<ElevationServiceManager>.Instance.IsInit, cancellationToken: destroyCancellationToken);
        }

        protected override IEnumerable<(string, bool)> GetLayers()
        {
            return MonoBehaviourSingleton<ElevationServiceManager>.Instance.GetLayers();
        }

        /// <summary>
        /// The fromNetwork flag is passed unchanged to ToggleService, which lets the manager tell a
        /// local click apart from a replicated change.
        /// </summary>
        protected override void UpdateNetworkLayerEntry(string layerName, bool layerState, bool fromNetwork)
        {
            MonoBehaviourSingleton<ElevationServiceManager>.Instance.ToggleService(layerName, layerState, fromNetwork);
        }

        protected override bool GetNetworkLayerState(string layerName)
        {
            return MonoBehaviourSingleton<ElevationServiceManager>.Instance.GetLayerState(layerName);
        }
    }
}
