/*
 * Ties a generic service-layer menu base to the active vector layer manager. It subscribes to and
 * unsubscribes from that manager's LayerUpdated event. It waits until both the network side and
 * the manager are ready, then reads layer names with their on/off states and forwards toggles and
 * state queries to the manager.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Singleton;
using _Absorber.App.Components.UI.Menu.Layers.Abstract;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Maps.Layers;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Layers
{
    [AbsLog("")]
    public class ActiveVectorLayerMenu : ServiceLayerMenuBase<ActiveVectorLayerDefinition>
    {
        protected override string LayerGroupName => "Active Vector Layer";

        #region Logging Data

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<ActiveVectorLayerMenu>);

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// SubsystemRegistration runs before the first scene loads. Recreating an already-created
        /// lazy logger here means that, when domain reload is disabled, a new play session does not
        /// reuse the logger held in the static field from the previous session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<ActiveVectorLayerMenu>);
        }

        #endregion

        protected override void RegisterToUpdates()
        {
            ActiveVectorLayerManager.Instance.LayerUpdated += OnLayerUpdated;
        }

        protected override void WithdrawFromUpdates()
        {
            ActiveVectorLayerManager.Instance.LayerUpdated -= OnLayerUpdated;
        }

        /// <summary>
        /// The waits run in order: first until the network manager is spawned, then until the layer
        /// manager reports IsInit. Both waits use destroyCancellationToken, so destroying the menu
        /// cancels them instead of leaving them polling.
        /// </summary>
        protected override async UniTask WaitForNetworkManager()
        {
            await UniTask.WaitUntil(() => ActiveVectorLayerServiceNetworkManager.Instance.IsSpawned,
                cancellationToken: destroyCancellationToken);
            await UniTask.WaitUntil(() => ActiveVectorLayerManager.Instance.IsInit,
                cancellationToken: destroyCancellationToken);
        }

        protected override IEnumerable<ValueTuple<string, bool>> GetLayers()
        {
            return ActiveVectorLayerManager.Instance.GetLayers();
        }

        /// <summary>
        /// The fromNetwork flag is passed through unchanged to ToggleService, together with the
        /// layer name and the requested state.
        /// </summary>
        protected override void UpdateNetworkLayerEntry(string layerName, bool layerState, bool fromNetwork)
        {
            ActiveVectorLayerManager.Instance.ToggleService(layerName, layerState, fromNetwork);
        }

        protected override bool GetNetworkLayerState(string layerName)
        {
            return ActiveVectorLayerManager.Instance.GetLayerState(layerName);
        }
    }
}
