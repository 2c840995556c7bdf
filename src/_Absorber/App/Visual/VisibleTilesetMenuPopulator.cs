/*
 * Keeps a networked menu of the tilesets that the pin manager reports as visible, with one toggle
 * per tileset. On the server, a loop compares the visible set with its last snapshot every frame
 * and adds or removes elements in a NetworkList of name plus load status. Load-status changes
 * overwrite the matching element. Clients build pooled menu rows from the list when they spawn.
 * Toggling a row sends a server RPC that resolves the name and shows or hides the tileset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Map;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using ZLogger;

namespace _Absorber.App.Visual
{
[AbsLog("")]
public partial class VisibleTilesetMenuPopulator : AbsNetworkBehaviour
{
    [SerializeField] 
    private GameObject textPrefab;
    [SerializeField] 
    private GameObject contentContainer;
    
    /// <summary>
    /// Equality compares only TileName, so IndexOf and Remove find an element by name whatever its
    /// status. This is why removals and status updates can build a struct holding just the name.
    /// </summary>
    private struct NetcodeTileStatus : INetworkSerializeByMemcpy, System.IEquatable<NetcodeTileStatus>
    {
        public FixedString128Bytes TileName;
        public TilesetPinManager.TileLoadStatus IsVisible;
        public bool Equals(NetcodeTileStatus other)
        {
            return TileName.Equals(other.TileName);
        }
    }
    
    /// <summary>
    /// The pool is static and created by the first Awake, so every instance shares the first
    /// instance's prefab and container.
    /// </summary>
    private static MonoBehaviourPool _prefabPool;
    
    // logic
    private NetworkList<NetcodeTileStatus> _visibleTileNames;
    
    /// <summary>
    /// Maps tile names to their menu rows; the rows are returned to the pool on despawn.
    /// </summary>
    private readonly Dictionary<FixedString128Bytes, MenuEntry> _activeTilesets = new();

    private struct MenuEntry
    {
        public GameObject gameObject;
        public TextMeshProUGUI textElement;
        public Toggle toggle;
    }
    
    private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<VisibleTilesetMenuPopulator>);
    /// <summary>
    /// Holds the server's visible set from the previous pass, rebuilt from _serverTileLookup at the
    /// end of each MaintainTilesetWindow.
    /// </summary>
    private List<NetworkedTilesetData> _serverVisibleTiles = new();
    /// <summary>
    /// Resolves the names received by the RPC back to tileset data on the server.
    /// </summary>
    private readonly Dictionary<FixedString128Bytes, NetworkedTilesetData> _serverTileLookup = new();

    private static ILogger Logger => _loggerLazy.Value;

    private void Awake()
    {
        _prefabPool ??= new MonoBehaviourPool(2, textPrefab, contentContainer.transform, "TilesetName");
        _visibleTileNames ??= new NetworkList<NetcodeTileStatus>();
    }

    /// <summary>
    /// Replaces a logger that was already created, so the static field is fresh when a new play
    /// session registers subsystems.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        if (_loggerLazy.IsValueCreated)
            _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<VisibleTilesetMenuPopulator>);
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        // The subscription happens before the client reads the list, so changes that arrive after
        // spawn are also delivered.
        _visibleTileNames.OnListChanged += VisibleTileNamesOnOnListChanged;

        if (IsServer)
        {
            ServerUpdateLoop(despawnCancellationToken).Forget();
            MonoBehaviourSingleton<TilesetPinManager>.Instance.onTileLoadStatusChange
                .AddListener(ServerOnTileLoadStatusChange);
        }
        else
        {
            // Rows are built for elements that already exist at spawn. Adding a duplicate name to
            // the dictionary would throw.
            foreach (var tile in _visibleTileNames)
            {
                var item = SetupTilesetEntry(tile);
                _activeTilesets.Add(tile.TileName, item);
            }  
        }
    }

    public override void OnNetworkDespawn()
    {
        // The loop iterates over a copy, and Clear runs only after every row has been released.
        foreach (var tileset in _activeTilesets.Values.ToArray())
        {
            var entry = tileset;
            // The value is copied into a local because a foreach variable cannot be passed by ref.
            ResetPooledItem(ref entry);
            _prefabPool.Release(tileset.gameObject);
        }
        _activeTilesets.Clear();
        if (IsServer)
        {
            // the instance likely will be gone already if the server or in-editor build is shut down,
            // so it's probably more useful just to prevent it from throwing an error instead of
            // logging this not-really-an-error
            if (MonoBehaviourSingleton<TilesetPinManager>.Instance != null)
            {
                MonoBehaviourSingleton<TilesetPinManager>.Instance.onTileLoadStatusChange
                    .RemoveListener(ServerOnTileLoadStatusChange);
            }
        }
        base.OnNetworkDespawn();
    }

    /// <summary>
    /// When this is false, the server stops adding and removing entries, but load-status changes
    /// still update existing ones.
    /// </summary>
    public bool updateEnabled = true;
    
    async UniTaskVoid ServerUpdateLoop(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            MaintainTilesetWindow();
            // Runs once per frame at LastUpdate and stops through the despawn token.
            await UniTask.NextFrame(PlayerLoopTiming.LastUpdate, token);
        }
    }

    private void MaintainTilesetWindow()
    {
        if (MonoBehaviourSingleton<TilesetPinManager>.Instance == null) return;
        if (!updateEnabled) return;
        // cache the difference between sets
        var visibleTilesetList =  MonoBehaviourSingleton<TilesetPinManager>.Instance.GetVisibleTiles().ToList();
        // Removals are computed before any additions. For example, a previous set {A,B} and a
        // current set {B,C} add C, remove A, and leave the snapshot as {B,C}.
        var removedTilesetList = _serverVisibleTiles.Except(visibleTilesetList).ToList();
        foreach (var newTileset in visibleTilesetList.Except(_serverVisibleTiles).ToList())
        {
            // Adding a name that is already in the lookup would throw.
            _serverTileLookup.Add(newTileset.tilesetName, newTileset);
            _visibleTileNames.Add(new NetcodeTileStatus
            {
                TileName = newTileset.tilesetName,
                IsVisible = MonoBehaviourSingleton<TilesetPinManager>.Instance.GetTileStatus(newTileset)
            });
        }

        foreach (var tileToRemove in removedTilesetList)
        {
            _serverTileLookup.Remove(tileToRemove.tilesetName);
            _visibleTileNames.Remove(new NetcodeTileStatus()
            {
                TileName = tileToRemove.tilesetName
            });
        }

        // The snapshot comes from the lookup, so it matches what the NetworkList now holds.
        _serverVisibleTiles = _serverTileLookup.Values.ToList();
    }
    private static void ResetPooledItem(ref MenuEntry entry)
    {
        // Entries without a GameObject are skipped.
        if (entry.gameObject == null) return;
        entry.textElement.text = "Tileset Entry";
        entry.toggle.onValueChanged.RemoveAllListeners();
        entry.toggle.isOn = false;
        entry.toggle.interactable = true;
    }

    private MenuEntry SetupTilesetEntry(NetcodeTileStatus tile)
    {
        var instanceObject =  _prefabPool.Get();
        var entry = new MenuEntry()
        {
            gameObject = instanceObject,
            textElement = instanceObject.GetComponentInChildren<TextMeshProUGUI>(),
            toggle = instanceObject.GetComponentInChildren<Toggle>()
        };
        // proceed with entry creation
        entry.textElement.text = tile.TileName.ToString();
        // loading = disabled
        entry.toggle.interactable =  tile.IsVisible != TilesetPinManager.TileLoadStatus.InProgress;
        // visible = on
        entry.toggle.SetIsOnWithoutNotify(tile.IsVisible == TilesetPinManager.TileLoadStatus.Shown);
        // prevent the toggle from spamming while the server is working on it
        entry.toggle.onValueChanged.AddListener((state) =>
        {
            // The toggle stays disabled after a click; ResetPooledItem makes it interactable again
            // when the row returns to the pool.
            entry.toggle.interactable = false;
            OnEntryToggle_ServerRpc(state, tile.TileName);
        });
        return entry;
    }
    
    /// <summary>
    /// Any client may call this. A name that has left the server's window finds no lookup entry and
    /// is dropped.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    void OnEntryToggle_ServerRpc(bool state, FixedString128Bytes tilesetName)
    {
        // do a lookup to get tileset data by name
        if (!_serverTileLookup.TryGetValue(tilesetName, out var tilesetData)) return;
        OnEntryToggleServer(state, tilesetData);
    }

    private void ServerOnTileLoadStatusChange(NetworkedTilesetData tilesetData, TilesetPinManager.TileLoadStatus loadStatus)
    {
        NetcodeTileStatus netcodeData = new NetcodeTileStatus()
        {
            TileName = tilesetData.tilesetName,
            IsVisible = loadStatus
        };
        // Status changes for tiles that are not in the list are ignored.
        var index = _visibleTileNames.IndexOf(netcodeData);
        // The true argument forces the write. Because equality looks only at the name, the new
        // status would otherwise not count as a change.
        if (index >= 0) _visibleTileNames.Set(index, netcodeData, true);
    }

    private void OnEntryToggleServer(bool state, NetworkedTilesetData tilesetData)
    {
        if (MonoBehaviourSingleton<TilesetPinManager>.Instance == null)
        {
            return;
        }
        try
        {
            // The tileset is shown only if it is Hidden and the request is on, and hidden only if
            // it is Shown and the request is off. Any other status, including InProgress, is left
            // alone.
            switch (MonoBehaviourSingleton<TilesetPinManager>.Instance.GetTileStatus(tilesetData))
            {
                case TilesetPinManager.TileLoadStatus.Hidden:
                    if (state)
                    {
                        MonoBehaviourSingleton<TilesetPinManager>.Instance.ShowTileset(tilesetData);
                    }
                    break;
                case TilesetPinManager.TileLoadStatus.Shown:
                    if (!state)
                    {
                        MonoBehaviourSingleton<TilesetPinManager>.Instance.HideTileset(tilesetData);
                    }
                    break;
                default:
                    break;
            }
        }
        catch (System.Exception e)
        {
            // Failures from the pin manager are logged and do not propagate to the RPC.
            Logger.Error(this, $"{e}");
        }
    }
}
}
