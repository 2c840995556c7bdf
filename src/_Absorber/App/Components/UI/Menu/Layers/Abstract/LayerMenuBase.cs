using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Comparer;
using _Absorber.Core.Config;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Managers.ViewerState;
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
    /// <summary>
    /// Base for a menu that shows one group of toggleable layers. Subclasses supply the layer
    /// source and the network sync; this class owns the group item and the entry lifecycle.
    /// </summary>
    [AbsLog]
    public abstract class LayerMenuBase : MonoBehaviour
    {
        /// <summary>
        /// Application mode in which the menu stays subscribed to layer updates.
        /// When the client switches to a mode without this flag, the menu withdraws from updates.
        /// </summary>
        [FormerlySerializedAs("_activeApplicationMode")][SerializeField]
        protected ApplicationMode activeApplicationMode;

        /// <summary>
        /// Prefab which is used as a group for radar types.
        /// The prefab needs a <see cref="IContentItemBehavior"/> script, which is used to customize the prefab to your needs.
        /// </summary>
        [Tooltip("Prefab used for a group of elements")]
        [SerializeField]
        private InterfaceReference<IGenericButton> groupButtonPrefab;

        /// <summary>
        /// Prefab which is used as a layer element in our content system.
        /// In this case radar type entry.
        /// </summary>
        [Tooltip("Prefab used for elements")]
        [SerializeField]
        private InterfaceReference<IGenericButton> itemButtonPrefab;

        /// <summary>
        /// ContentPopulator used to build content
        /// </summary>
        [SerializeField]
        private InterfaceReference<IContentPopulator> contentPopulator;

        /// <summary>
        /// Reference to the parent item created from the <see cref="groupButtonPrefab"/> in order to attach the childs to it.
        /// Also allows resets of the content in case of updated from the server
        /// </summary>
        protected ContentItem _parentGroupItem;

        /// <summary>
        /// Passed into the group creation in Start, so replacing it later does not re-sort an
        /// existing group.
        /// </summary>
        protected virtual IComparer<string> Comparer { get; set; } = new AlphabeticalComparer();

        /// <summary>
        /// Name of the Layer Group
        /// </summary>
        protected abstract string LayerGroupName { get; }

        /// <summary>
        /// Gets called on awake. Subscripe to all available event which provide new layers.
        /// </summary>
        protected abstract void RegisterToUpdates();

        /// <summary>
        /// Getst called on destroy. Unsubscribe from all previous one.
        /// </summary>
        protected abstract void WithdrawFromUpdates();

        /// <summary>
        /// Wait for the network handler to be ready.
        /// </summary>
        /// <returns></returns>
        protected abstract UniTask WaitForNetworkManager();

        /// <summary>
        /// Get all availble layers when <see cref="AwakeAsync"/> gets called.
        /// Every exisiting layer will be added with is current radar state.
        /// </summary>
        /// <returns>Returns an enumarble with the key as layer name and value as availability state</returns>
        protected abstract IEnumerable<(string, bool)> GetLayers();

        /// <summary>
        /// Set layer state on the network level (e.g. server or file path)
        /// </summary>
        /// <param name="layerName">Name of the layer</param>
        /// <param name="layerState">State of the layer</param>
        /// <param name="fromNetwork">If the layer state comes from an network or was set localy</param>
        protected abstract void UpdateNetworkLayerEntry(string layerName, bool layerState, bool fromNetwork);

        /// <summary>
        /// Gets the network radar state (e.g. server or file path) of the layer.
        /// </summary>
        /// <param name="layerName">Name of the layer</param>
        /// <returns>Returns the network state of the layer</returns>
        protected abstract bool GetNetworkLayerState(string layerName);

        /// <summary>
        /// Current content poulater reference.
        /// </summary>
        private IContentPopulator ContentPopulator => contentPopulator.Value ?? (contentPopulator.Value = GetComponent<IContentPopulator>());

        // events
        private void Awake()
        {
            // Subscriptions are made in Awake, before the group exists in Start, so update
            // handlers have to tolerate a null _parentGroupItem.
            RegisterToUpdates();
            ClientModeStateManager.Instance.ClientModeChanged += OnClientModeChanged;

            // Fire-and-forget: Awake returns at once and the entries are built once services and
            // the network are ready, which is normally after Start has created the group.
            AwakeAsync().Forget();
        }

        /// <summary>
        /// The group is created here and not in Awake, so AwakeAsync and the update handlers find
        /// it through _parentGroupItem once Start has run.
        /// </summary>
        private void Start()
        {
            // The group is registered under LayerGroupName, and CreateLayerEntry later adds
            // children by that same name.
            var data = new ContentGroupCreationArguments(groupButtonPrefab.Value, LayerGroupName, null, false, true, null, null, Comparer);
            _parentGroupItem = ContentPopulator.AddGroup(data, false);
        }

        private void OnDestroy()
        {
            // Also runs after OnClientModeChanged may already have withdrawn, so
            // WithdrawFromUpdates can be called twice.
            WithdrawFromUpdates();
            ClientModeStateManager.Instance.ClientModeChanged -= OnClientModeChanged;
        }

        /// <summary>
        /// Initialization which awaits the loaded services
        /// </summary>
        /// <returns></returns>
        protected virtual async UniTask AwakeAsync()
        {
            // Cancelled through destroyCancellationToken if the object is destroyed first, so
            // nothing below runs on a destroyed menu.
            await ServicesLoader.AwaitServicesLoaded(destroyCancellationToken);
            // wait until the network manger is ready
            await WaitForNetworkManager();
            // Materialised once so that GetLayers is enumerated a single time.
            var layers = GetLayers().ToList();

            // create entry for each availble radar type
            foreach (var layer in layers)
            {
                // Entries that an update event added while this method was waiting are skipped, so
                // a layer is not added twice.
                var (layerName, layerState) = layer;
                // skip item generation when already created
                if (_parentGroupItem?.ChildItems.ContainsKey(layerName) ?? false)
                    continue;

                // Entries are started without awaiting, so one slow InitializeLayerItem does not
                // hold up the others, and the order of completion is not fixed.
                CreateLayerEntry(layerName, layerState).Forget();
            }
        }

        /// <summary>
        /// Get called when the layer state has been updated. (e.g. anoher client or server)
        /// </summary>
        /// <param name="layerName">Name of the layer</param>
        /// <param name="state">State of the layer</param>
        protected void OnLayerUpdated(string layerName, bool state) => UpdateLayerEntry(layerName, state);

        /// <summary>
        /// Updates the network layer state and triggers the network update.
        /// </summary>
        /// <param name="layerName">Name of the layer</param>
        /// <param name="layerState">State of the layer</param>
        protected void UpdaterUILayerEntry(string layerName, bool layerState) => UpdateNetworkLayerEntry(layerName, layerState, true);

        /// <summary>
        /// Gets called when the client mode changes. Withdraws from updates when the active mode is left.
        /// </summary>
        /// <param name="mode">Mode which was changed to.</param>
        protected virtual void OnClientModeChanged(ApplicationMode mode)
        {
            // HasFlag passes when every bit of activeApplicationMode is set in mode. If
            // activeApplicationMode is zero it always passes, so the menu never withdraws.
            if (!mode.HasFlag(activeApplicationMode))
                WithdrawFromUpdates();
        }

        /// <summary>
        /// Method which gets called to build the arguments used for content creation.
        /// </summary>
        /// <param name="layerName"></param>
        /// <param name="layerState"></param>
        /// <returns></returns>
        protected virtual UniTask<(ContentItemCreationArguments?, bool)> InitializeLayerItem(string layerName, bool layerState)
        {
            // Clicks from the item pass fromNetwork false, and UpdaterUILayerEntry passes true.
            // The default availability is true.
            return new UniTask<(ContentItemCreationArguments?, bool)>((new(itemButtonPrefab.Value, layerName, null, layerState, true, (state) => UpdateNetworkLayerEntry(layerName, state, false)), true));
        }


        /// <summary>
        /// Builds one entry, adds it to the group, pushes its initial state and then sets whether
        /// it can be used.
        /// </summary>
        protected async UniTask CreateLayerEntry(string layerName, bool layerState)
        {
            var arguments = await InitializeLayerItem(layerName, layerState);

            // A null argument set means the layer should get no entry, for example because no
            // backing service exists.
            if (arguments.Item1 is not { } value)
                return;

            // When the add fails, item still has to point to the instantiated object, because its
            // GameObject is destroyed here so it does not leak.
            if (!ContentPopulator.TryAddToGroup(LayerGroupName, value, out var item))
            {
                UnityEngine.Object.Destroy(item.ItemBehavior.GameObject);
                return;
            }

            // The initial state is sent through the fromNetwork = true path before the item is
            // enabled or disabled.
            UpdaterUILayerEntry(layerName, layerState);
            if (arguments.Item2)
                item.ItemBehavior.Enable();
            else
                item.ItemBehavior.Disable();
        }

        /// <summary>
        /// Updates the specified layer by its given name and state
        /// </summary>
        /// <param name="layerName">Name of the layer</param>
        /// <param name="layerState">State of the layer</param>
        private void UpdateLayerEntry(string layerName, bool layerState)
        {
            // The stored state is written before the visual, so anything that reacts to the toggle
            // sees the new state.
            UpdaterUILayerEntry(layerName, layerState);
            UpdateLayerVisual(layerName, layerState);
        }

        protected void UpdateLayerVisual(string layerName, bool layerState)
        {
            // The lookup is by layer name. Names without an entry, or updates that arrive before
            // Start, are ignored.
            if (_parentGroupItem?.ChildItems.TryGetValue(layerName, out var item) ?? false)
                item.ItemBehavior.IsToggled = layerState;
        }

        // logging
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Since the loggerLazy is not reinitialized when entering PlayMode, this event does it.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // On a domain reload the static field is rebuilt anyway. The Lazy only needs replacing
            // when it has already cached a logger from the previous play session.
            if (!_loggerLazy.IsValueCreated)
                return;

            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LayerMenuBase>());
        }

        // logging
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LayerMenuBase>());
    }
}
