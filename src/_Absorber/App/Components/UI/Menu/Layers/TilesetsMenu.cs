/*
 * Builds and maintains a menu of toggle buttons for map tilesets inside a content populator, kept
 * in line with networked tileset and render-layer state. Awake registers a "3D Maps" group. Start
 * waits for services to load, then adds one top-level toggle per distinct single-model tile
 * service and one grouped toggle per visible tileset. Pressing a toggle sends a server RPC, to the
 * render layer manager for single entries or to the tileset network manager for grouped ones.
 * Entry creation, update and removal each go through one shared mutex sized by
 * MaxCardProcessingThreads, and names in the single-tileset list are addressed as top-level items
 * rather than group children.
 */
using System;
using System.Collections.Generic;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Comparer;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;
using ZLinq;

namespace _Absorber.App.Components.UI.Menu.Layers
{
    [AbsLog("")]
    public partial class TilesetsMenu : MonoBehaviour
    {
        /// <summary>
        /// Count passed to the shared UniMutex, limiting how many entry tasks may hold it at once.
        /// </summary>
        private const int MaxCardProcessingThreads = 5;

        /// <summary>
        /// Handed to the group creation arguments as the comparer for the "3D Maps" group.
        /// </summary>
        private readonly IComparer<string> _comparer = new AlphabeticalComparer();
        /// <summary>
        /// Shared by every create, update and remove task, so populator edits from these
        /// fire-and-forget tasks are gated together.
        /// </summary>
        private readonly UniMutex          _mutex    = new UniMutex(MaxCardProcessingThreads);

        [SerializeField, Tooltip("Prefab used for a group of elements")]
        private InterfaceReference<IGenericButton> groupButtonPrefab;

        [SerializeField, Tooltip("Prefab used for elements")]
        private InterfaceReference<IGenericButton> itemButtonPrefab;

        [SerializeField, Tooltip("Prefab used for Single elements")]
        private InterfaceReference<IGenericButton> singleItemButtonPrefab;

        [SerializeField]
        private InterfaceReference<IContentPopulator> contentPopulator;

        /// <summary>
        /// Set in Awake and used by every grouped add, update and remove to address the "3D Maps"
        /// group.
        /// </summary>
        private string _groupIdentifier;

        /// <summary>
        /// Starts empty, so before loading finishes every name is treated as a grouped tileset and
        /// OnLayerChanged ignores all layers.
        /// </summary>
        private List<string> _singleTilesets = new List<string>();

        protected virtual void Awake()
        {
            // Runs in Awake, before Start, so the group exists before any grouped entry tries to
            // join it.
            var groupArgs = new ContentGroupCreationArguments(groupButtonPrefab.Value, "3D Maps", null,
                                                              false, true, null, null,
                                                              _comparer);
            // The group is later looked up by its name, here "3D Maps".
            _groupIdentifier = groupArgs.Name;
            contentPopulator.Value.AddGroup(groupArgs, false);
        }

        protected virtual void Start()
        {
            CreateTilesetCardsAsync().Forget();
        }

        protected virtual void OnEnable()
        {
            // ReSharper disable once RedundantDelegateCreation
            AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.OnTileListUpdated +=
                    new Action<NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>>(OnVisibleTilesetsChanged);
            // Forwards render-layer visibility changes to the single-tileset toggles; OnDisable
            // removes it again.
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.LayerChanged += OnLayerChanged;
        }

        protected virtual void OnDisable()
        {
            // ReSharper disable once RedundantDelegateCreation
            AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.OnTileListUpdated -=
                    new Action<NetworkListEvent<TilesetNetworkManager.NetcodeTileStatus>>(OnVisibleTilesetsChanged);
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.LayerChanged -= OnLayerChanged;
        }

        private async UniTaskVoid CreateTilesetCardsAsync()
        {
            // The service locator is only queried once all services have loaded.
            await ServicesLoader.AwaitServicesLoaded();
            // Grab the tilesets that are singles
            _singleTilesets = ServiceLocator.GetByType<SingleModelLayerDefinition>()
                                            .AsValueEnumerable()
                                            .Select(service => service as SingleModelTileService)
                                            .Where(x => x != null)
                                            .DistinctBy(x => x.Definition.ServiceName) // Filter duplicates by name
                                            .Select(service => service.Definition.ServiceName)
                                            .ToList();

            // Create entries for those tilesets
            foreach (var single in _singleTilesets) CreateSingleTilesetEntry(single).Forget();

            // Runs after _singleTilesets is filled, so later update and remove calls can tell
            // single names from grouped ones.
            CreateTilesetCards();
        }

        protected virtual void CreateTilesetCards()
        {
            // Each visible tileset gets its own fire-and-forget task, and the mutex gates these
            // tasks.
            foreach (var tileName in
                     AbsorberNetworkSingleton<TilesetNetworkManager>.Instance.VisibleTileNames)
                CreateEntry(tileName).Forget();
        }

        private async UniTask<ContentItem> CreateSingleTilesetEntry(string tileName)
        {
            // Waiting is tied to destroyCancellationToken. Disposing at the end of the method
            // hands the slot to the next waiting task.
            using var mutex = _mutex.GetMutex(destroyCancellationToken);
            await mutex.AwaitOrEnterMutex();

            // The && means GetLayerStatus is only asked about layers that exist; a missing layer
            // starts the toggle off.
            var status = AbsorberNetworkSingleton<RenderLayerManager>.Instance.ContainsLayer(tileName) &&
                         AbsorberNetworkSingleton<RenderLayerManager>.Instance.GetLayerStatus(tileName);

            // Create a new entry for the tile
            var args = new ContentItemCreationArguments(singleItemButtonPrefab.Value, tileName,
                                                        InitialState: status, Pressable: true,
                                                        OnPressed: state => AbsorberNetworkSingleton<RenderLayerManager>.Instance.SetLayerStatus_ServerRPC(tileName, state));

            // Single tilesets become top-level items, not children of the "3D Maps" group.
            contentPopulator.Value.AddItem(args, out var instance);
            // Called after every insertion, because each entry is added from its own task.
            contentPopulator.Value.UpdateRelativeIndexes();
            return instance;
        }

        protected virtual async UniTask<ContentItem> CreateTilesetEntry(
                TilesetNetworkManager.NetcodeTileStatus tileStatus)
        {
            using var mutex = _mutex.GetMutex(destroyCancellationToken);
            await mutex.AwaitOrEnterMutex();

            // Create a new entry for the tile
            var args = new ContentItemCreationArguments(itemButtonPrefab.Value, tileStatus.tileName.ToString(),
                                                        Pressable: true, InitialState: tileStatus.isVisible ==
                                                                      TilesetPinManager.TileLoadStatus.Shown,
                                                        OnPressed: state =>
                                                        {
                                                            // The toggle does not change the tileset locally; it
                                                            // asks the server through an RPC carrying the new
                                                            // state and the tile name.
                                                            AbsorberNetworkSingleton<TilesetNetworkManager>
                                                                    .Instance
                                                                    .OnTilesetToggle_ServerRpc(state,
                                                                         tileStatus.tileName);
                                                        });

            // The item is added inside the group stored in Awake.
            contentPopulator.Value.TryAddToGroup(_groupIdentifier, args, out var instance);
            contentPopulator.Value.UpdateRelativeIndexes();
            return instance;
        }

        protected virtual async UniTaskVoid CreateEntry(TilesetNetworkManager.NetcodeTileStatus tileset)
        {
            // A second wait lets CreateEntry also be called without going through
            // CreateTilesetCardsAsync.
            await ServicesLoader.AwaitServicesLoaded();
            CreateTilesetEntry(tileset).Forget();
        }

        private async UniTask UpdateTilesetEntry(TilesetNetworkManager.NetcodeTileStatus tileStatus)
        {
            await ServicesLoader.AwaitServicesLoaded();
            using var mutex = _mutex.GetMutex(destroyCancellationToken);
            await mutex.AwaitOrEnterMutex();

            // Singles and grouped tilesets live in different places in the populator, so the name
            // decides which setters are used.
            if (_singleTilesets.Contains(tileStatus.tileName.ToString()))
            {
                // The button is locked while the tile is InProgress. Its toggle shows on only for
                // Shown.
                contentPopulator.Value.SetItemInteractableState(tileStatus.tileName.ToString(),
                                                                !(tileStatus.isVisible ==
                                                                  TilesetPinManager.TileLoadStatus.InProgress));
                contentPopulator.Value.SetItemToggleState(tileStatus.tileName.ToString(),
                                                          tileStatus.isVisible ==
                                                          TilesetPinManager.TileLoadStatus.Shown);
                return;
            }

            // Same rule as for singles, applied to the child item inside the "3D Maps" group.
            contentPopulator.Value.SetChildItemInteractableState(_groupIdentifier, tileStatus.tileName.ToString(),
                                                                 !(tileStatus.isVisible ==
                                                                   TilesetPinManager.TileLoadStatus.InProgress));

            contentPopulator.Value.SetChildItemToggleState(_groupIdentifier, tileStatus.tileName.ToString(),
                                                           tileStatus.isVisible ==
                                                           TilesetPinManager.TileLoadStatus.Shown);
        }

        private async UniTask RemoveTilesetEntry(TilesetNetworkManager.NetcodeTileStatus tileStatus)
        {
            await ServicesLoader.AwaitServicesLoaded();
            using var mutex = _mutex.GetMutex(destroyCancellationToken);
            await mutex.AwaitOrEnterMutex();

            // Singles are removed as top-level items and everything else from the group.
            if (_singleTilesets.Contains(tileStatus.tileName.ToString()))
            {
                contentPopulator.Value.Remove(tileStatus.tileName.ToString());
                return;
            }

            contentPopulator.Value.RemoveFromGroup(_groupIdentifier, tileStatus.tileName.ToString());
        }

        /// <summary>
        /// Only layers that belong to single tilesets are mirrored; any other layer name is
        /// ignored.
        /// </summary>
        private void OnLayerChanged((string layerName, bool visible) layerChange)
        {
            var (layerName, visible) = layerChange;
            if (!_singleTilesets.Contains(layerName)) return;
            contentPopulator.Value.SetItemToggleState(layerName, visible);
        }

        #region Logging

        private static ILogger _logger;

        /// <summary>
        /// Fetched lazily on first use and cached in the static field.
        /// </summary>
        private static ILogger Logger => _logger ??= ZLog.GetLogger<TilesetsMenu>();

        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration so a cached logger from an earlier play session is
            // not reused when statics survive between sessions.
            _logger = null;
        }

        #endregion
    }
}
