/*
 * Extends the layer menu so that each layer entry stands for a service of type TDefinition looked
 * up by layer name. After the base initialization has started building entries, it subscribes to
 * every such service's StateChanged event and enables or disables the matching entry as the
 * service becomes ready or leaves that state. Creating an entry waits for its service to be Ready.
 * Leaving the active application mode removes these service subscriptions as well as the base
 * ones.
 */
using System;
using _Absorber.App.Components.UI.Menu.Layers.Abstract;
using _Absorber.Core.Comparer;
using _Absorber.Core.Config;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.App.Components.UI.Menu.Layers.Abstract
{
    [AbsLog]
    public abstract class ServiceLayerMenuBase<TDefinition> : LayerMenuBase
        where TDefinition : ServiceDefinition
    {
        // events
        protected override async UniTask AwakeAsync()
        {
            // The base starts each entry creation with Forget, so entries may still be pending
            // when the subscriptions below are added.
            await base.AwakeAsync();

            var services = ServiceLocator.GetByType<TDefinition>();

            //Subscription of each service
            foreach (var service in services)
                service.StateChanged += OnServiceStateChanged;
        }

        protected override void OnClientModeChanged(ApplicationMode mode)
        {
            base.OnClientModeChanged(mode);

            // A combined mode that still includes the active flag keeps the subscriptions,
            // matching the base check.
            if (mode.HasFlag(activeApplicationMode))
                return;

            //Unsubscription of each service
            var services = ServiceLocator.GetByType<TDefinition>();
            foreach (var service in services)
                service.StateChanged -= OnServiceStateChanged;
        }

        protected override async UniTask<(ContentItemCreationArguments?, bool)> InitializeLayerItem(string layerName, bool layerState)
        {
            var service = ServiceLocator.GetByName<TDefinition>(layerName);

            // A layer with no matching service yields no arguments, so CreateLayerEntry returns
            // without adding an item.
            if (service == null)
                return (null, false);

            // ensure that the layer will not be defined as disabled when it gets initalized
            await UniTask.WaitUntil(() => service.State == ServiceState.Ready);
            // The base enable flag is dropped; enablement is taken from the service state after
            // the wait.
            var (arguments, _) = await base.InitializeLayerItem(layerName, layerState);
            return (arguments, service.State == ServiceState.Ready);
        }

        private void OnServiceStateChanged(ServiceDefinition definition, ServiceState state)
        {
            // A destroyed menu drops its subscription instead of touching its UI objects.
            if (this == null)
            {
                // Only the service that raised this event is unsubscribed, looked up by its name;
                // other services drop theirs when they next fire.
                ServiceLocator.GetByName<TDefinition>(definition.ServiceName).StateChanged -= OnServiceStateChanged;
                return;
            }
            // Events from services without an entry in the group are ignored.
            if (!_parentGroupItem.ChildItems.TryGetValue(definition.ServiceName, out var item))
                return;

            if (state == ServiceState.Ready)
            {
                item.ItemBehavior.Enable();
                // On Ready the toggle is restored from the network layer state rather than from
                // the event.
                var layerState = GetNetworkLayerState(definition.ServiceName);
                UpdateLayerVisual(definition.ServiceName, layerState);
            }
            else
                item.ItemBehavior.Disable();
        }

        /// <summary>
        /// General implementation when new layers get generated.
        /// </summary>
        /// <param name="layerName">Name of the layer</param>
        /// <param name="state">State of the layer</param>
        protected void OnLayerAdded(string layerName, bool state) => CreateLayerEntry(layerName, state).Forget();

        // logging
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Since the loggerLazy is not reinitialized when entering PlayMode, this event does it.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Recreates the logger only if one was created before, so each play session gets a
            // fresh one.
            if (!_loggerLazy.IsValueCreated)
                return;

            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ServiceLayerMenuBase<TDefinition>>());
        }

        // logging
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ServiceLayerMenuBase<TDefinition>>());
    }
}
