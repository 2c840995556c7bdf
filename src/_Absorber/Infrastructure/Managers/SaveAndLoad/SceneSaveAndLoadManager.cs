/*
 * Saves the networked scene to JSON files and rebuilds it from them; the server does all file work
 * and clients make requests through RPCs. A client call creates a completion source, starts a
 * timeout, sends a server RPC and awaits the source. The server logic checks session and loading
 * state, reads or writes the file, and answers only the sender through SetSceneSaveResult. Loading
 * replays base data, render layers, rulers, throttled map locatables, drawings, groups and
 * services in that order. A replicated dictionary of save paths and write dates follows the Saves
 * folder by polling, and an autosave file is rewritten every minute and once more, synchronously,
 * on quit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using _Absorber.Core.AbsorberApp;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.FileUtility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Settings.Raw;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Maps.Services.Tiles.Elevation;
using _Absorber.Infrastructure.Maps.Services.Tiles.Texture;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Managers.Network.MapLocatable.Properties;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ZLinq;
using ZLogger;
using Debug = UnityEngine.Debug;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.SaveAndLoad {
/// <summary>
///     SceneSaveAndLoadManager
/// </summary>
[AbsLog("")]
[DefaultExecutionOrder(200)]
public partial class SceneSaveAndLoadManager : AbsorberNetworkSingleton<SceneSaveAndLoadManager> {
    /// <summary>
    ///     Maximum amount map locatables to load per frame
    /// </summary>
    const int MaxMapLocatables = 10;

    /// <summary>
    ///     Current map location being loaded
    /// </summary>
    private static int _loadingPosition;

    /// <summary>
    ///     Amount of map locatables that have been loaded
    /// </summary>
    private static int _loadedMapLocatbales;

    /// <summary>
    ///     Version of save files
    /// </summary>
    private const int SaveVersion = 2;

    /// <summary>
    ///     Default save
    /// </summary>
    private const string NoMission = "No Mission";

    /// <summary>
    ///     Name of folder to store saves in
    /// </summary>
    private const string SavesFolderName = "Saves";

    /// <summary>
    ///     Name of the automatically generated autosave files
    /// </summary>
    private const string AutoSaveName = "_autosave.absv";

    /// <summary>
    ///     Lazily created logger of this manager
    /// </summary>
    private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<SceneSaveAndLoadManager>);

    /// <summary>
    ///     This managers logger
    /// </summary>
    private static ILogger Logger => _loggerLazy.Value;

    /// <summary>
    ///     Name of the current open save
    /// </summary>
    private string _lastSave;

    /// <summary>
    ///     Frequency of checking file locations
    /// </summary>
    private readonly TimeSpan _saveLookupRefresh = TimeSpan.FromMinutes(1.0);

    /// <summary>
    ///     Delay between rewriting auto save file
    /// </summary>
    private readonly TimeSpan _autoSaveDelay = TimeSpan.FromMinutes(1.0);

    /// <summary>
    ///     Timeout 
    /// </summary>
    private readonly TimeSpan _saveTimeout = TimeSpan.FromSeconds(30.0);

    /// <summary>
    ///     Timeout
    /// </summary>
    private readonly TimeSpan _loadTimeout = TimeSpan.FromSeconds(50.0);

    /// <summary>
    ///     Folder where save file exist
    /// </summary>
    private string _saveFolderPath;

    /// <summary>
    ///     Default save
    /// </summary>
    public string LastSaveName => !string.IsNullOrEmpty(_lastSave) ? _lastSave : NoMission;

    /// <summary>
    ///     File path where auto save file will be stored
    /// </summary>
    private string AutoSaveLocation {
        // Null until OnNetworkSpawn assigns it; the autosave file sits in the cached data path
        // beside the Saves folder, not inside it.
        get;
        set;
    }

    /// <summary>
    ///     Network bool of loading status
    /// </summary>
    private readonly NetworkVariable<bool> _isLoading = new();

    /// <summary>
    ///     Whether the scene is loaded
    /// </summary>
    private static bool _isSceneLoaded;

    /// <summary>
    ///     Cancellation source for responses from clients
    /// </summary>
    private CancellationTokenSource _rpcReplySource;

    /// <summary>
    ///     Cancellation source for loading phase
    /// </summary>
    private CancellationTokenSource _loadSource;

    /// <summary>
    ///     Result object that will be set when the save file is completed
    /// </summary>
    private UniTaskCompletionSource<SceneSaveResult> _saveResult;

    /// <summary>
    ///     Whether IO is disabled
    /// </summary>
    private bool _ioDisabled;

    /// <summary>
    ///     Event for save file added
    /// </summary>
    public event Action<string> SaveAdded;

    /// <summary>
    ///     Event for save file deleted
    /// </summary>
    public event Action<string> SaveRemoved;

    /// <summary>
    ///     Event for existing save file added
    /// </summary>
    public event Action SavesUpdated;

    /// <summary>
    ///     List of network save locations, mapped to their file write time
    /// </summary>
    [NonSerialized]
    private NetworkDictionary<FixedString4096Bytes, FixedString512Bytes> _saves;

    /// <summary>
    /// Static fields keep their values across play sessions when Unity's domain reload is off, so
    /// the lazy logger is recreated at subsystem registration rather than reusing one from an
    /// earlier session. It is replaced only if a value was already created.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod() {
        if (_loggerLazy.IsValueCreated) {
            _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<SceneSaveAndLoadManager>);
        }
    }

    public override void Awake() {
        base.Awake();
        _saves = new NetworkDictionary<FixedString4096Bytes, FixedString512Bytes>();
        // Module flags are read once; with SaveLoadEnabled clear, the public save and load calls
        // report success without any work, HasAutoSave reports false, and no autosave loop starts.
        var flags = ApplicationSettingsManager.Instance.GetModuleFlags();
        if ((flags & ModuleFlags.SaveLoadEnabled) == 0) {
            _ioDisabled = true;
        }
    }

    public override void OnNetworkSpawn() {
        base.OnNetworkSpawn();
        // _isSceneLoaded is static, so every instance shares it; it gates the server logic and the
        // save listings until despawn clears it.
        _isSceneLoaded = true;
        _saves.OnDictionaryChanged += OnSavesChanged;
        // Both paths exist only after spawn; before that they are null, and every method that
        // builds a file path depends on them.
        _saveFolderPath = Path.Combine(DataPath.CachedDataPath, SavesFolderName);
        AutoSaveLocation = Path.Combine(DataPath.CachedDataPath, AutoSaveName);
        // Only the server touches the disk; clients see saves through the replicated dictionary.
        if (IsServer) {
            InitializeAsync().Forget();
        }
    }

    public override void OnNetworkDespawn() {
        // The handler is detached before state is cleared so replicated changes no longer reach
        // it. A pending completion source is dropped here, not completed; its linked token cancels
        // it on despawn.
        _saves.OnDictionaryChanged -= OnSavesChanged;
        _isSceneLoaded = false;
        _saveResult = null;
        _lastSave = string.Empty;
    }

    public override void OnDestroy() {
        base.OnDestroy();
        // _saves is created in Awake and disposed here, so it must not be used after destroy.
        _saves.Dispose();
    }

    #region Public

    /// <summary>
    ///     Saves the scene state, sends a request to server.
    ///     Returns result if request times out or if server responds with a result.
    /// </summary>
    /// <param name="saveName">Save file of the scene to save as (session guid does not matter)</param>
    public async UniTask<SceneSaveResult> SaveSceneState(string saveName) {
        // With IO disabled, no server call is made and callers see success even though nothing was
        // written.
        if (_ioDisabled) {
            return new SceneSaveResult() {
                success = true
            };
        }

        // Only one save or load may be awaited per instance: a still-pending completion source
        // blocks both SaveSceneState and LoadSceneState. This guards only the local caller; the
        // server separately checks _isLoading.
        if (_saveResult is { Task: { Status: UniTaskStatus.Pending } }) {
            Logger.Warning(this, "Attempted to do save/load while another operation is executing");
            return new SceneSaveResult() {
                success = false,
                errorType = SceneSaveResult.ErrorType.SceneNotReady,
                errMsg = "Attempted to do save/load while another operation is executing"
            };
        }

        _saveResult = new UniTaskCompletionSource<SceneSaveResult>();
        // The source is captured in a local so the cancellation callback completes the one made by
        // this call, even if the field is later replaced or cleared.
        var saveResult = _saveResult;
        // Linking to despawnCancellationToken means a despawn cancels the wait as well as the
        // 30-second timer; either way the code below reports it as a timeout.
        _rpcReplySource = CancellationTokenSource.CreateLinkedTokenSource(despawnCancellationToken);
        _rpcReplySource.Token.Register(() => {
            saveResult.TrySetCanceled();
        });
        _rpcReplySource.CancelAfter(_saveTimeout);
        SaveSceneState_ServerRPC(saveName);
        // SuppressCancellationThrow turns cancellation into a flag instead of an exception; the
        // first element is true when the source was canceled, and the result is then default.
        // Within this method only the cancellation callback above completes the source.
        var (timedOut, result) = await _saveResult.Task.SuppressCancellationThrow();
        if (timedOut) {
            _saveResult = null;
            Logger.Error(this, $"Timeout saving scene {saveName}");
            return new SceneSaveResult() {
                errMsg = "Timeout",
                success = false,
                errorType = SceneSaveResult.ErrorType.Other
            };
        }

        // Clearing the field lets the next save or load pass the pending check.
        _saveResult = null;
        return result;
    }

    /// <summary>
    ///     Loads the scene state from the automatically generated auto save file.
    ///     Returns result if request times out or if server responds with a result.
    /// </summary>
    public async UniTask<SceneSaveResult> LoadAutoSave() {
        // This wait has no timeout or cancellation token of its own, and the request is not sent
        // until ContentManager reports initialized.
        await UniTask.WaitUntil(() => ContentManager.IsInitialized);
        // The name here serves for messages and as a fallback save name; the server reads
        // AutoSaveLocation whenever isAutoSave is true.
        return await LoadSceneState(AutoSaveName, true);
    }

    /// <summary>
    /// Checks to see if an auto save file exists that can be loaded (none while save/load is disabled)
    /// </summary>
    /// <returns> If auto save file exist</returns>
    public bool HasAutoSave() {
        // File.Exists returns false for a null path, so this is false before spawn sets
        // AutoSaveLocation.
        return !_ioDisabled && File.Exists(AutoSaveLocation);
    }

    /// <summary>
    ///     Loads the scene state, sends a request to server.
    ///     Returns result if request times out or if server responds with a result.
    /// </summary>
    /// <param name="saveName">File to load the scene from</param>
    /// <param name="isAutoSave">Whether to load the automatically generated auto saves file</param>
    public async UniTask<SceneSaveResult> LoadSceneState(string saveName, bool isAutoSave = false) {
        if (_ioDisabled) {
            return new SceneSaveResult() {
                success = true
            };
        }

        if (_saveResult is { Task: { Status: UniTaskStatus.Pending } }) {
            Logger.Warning(this, "Attempted to do save/load while another operation is executing");
            return new SceneSaveResult() {
                success = false,
                errorType = SceneSaveResult.ErrorType.SceneNotReady,
                errMsg = "Attempted to do save/load while another operation is executing"
            };
        }

        _saveResult = new UniTaskCompletionSource<SceneSaveResult>();
        // Same pattern as SaveSceneState, but with the 50-second load timeout and the source
        // captured in loadResult for the callback.
        _rpcReplySource = CancellationTokenSource.CreateLinkedTokenSource(despawnCancellationToken);
        var cancelToken = _rpcReplySource.Token;
        var loadResult = _saveResult;
        cancelToken.Register(() => {
            loadResult.TrySetCanceled();
        });
        _rpcReplySource.CancelAfter(_loadTimeout);
        LoadSceneState_ServerRPC(saveName, isAutoSave);
        var (timedOut, result) = await _saveResult.Task.SuppressCancellationThrow();
        if (timedOut) {
            // The cancellation callback can run on a timer thread, so the continuation returns to
            // Unity's main thread before touching fields and logging.
            await UniTask.SwitchToMainThread();
            _saveResult = null;
            Logger.Error(this, $"Timeout loading scene {saveName}!");
            return new SceneSaveResult() {
                errMsg = "Timeout",
                success = false,
                errorType = SceneSaveResult.ErrorType.Other
            };
        }

        _saveResult = null;
        return result;
    }

    /// <summary>
    ///     Renames a save file
    /// </summary>
    /// <param name="saveName">Save file to change name</param>
    /// <param name="newSaveName">New name of save file</param>
    public void RenameSave(string saveName, string newSaveName) {
        // Only the two names are sent; the server strips any directory part and adds the absv
        // extension to each.
        RenameSave_ServerRpc(saveName, newSaveName);
    }

    /// <summary>
    ///     Deletes save file
    /// </summary>
    /// <param name="saveName">Save file to delete</param>
    public void DeleteSave(string saveName) {
        // No result comes back from this call; failures are only logged on the server.
        DeleteSave_ServerRpc(saveName);
    }

    /// <summary>
    ///     Autosave file
    /// </summary>
    public void AutoSaveOnQuit() {
        // Clients return at once; only the server writes the quit autosave.
        if (!IsServer) {
            return;
        }

        // The synchronous variant is used so the write finishes before the application stops.
        AutoSaveSceneState(true);
    }

    /// <summary>
    ///     READ ONLY
    ///     Get save file names.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<string> GetSaveFileNames() {
        // On the server this first reconciles the dictionary with the folder; on clients
        // UpdateSaves does nothing and the replicated dictionary is read as it stands.
        UpdateSaves();

        if (!_isSceneLoaded) return Enumerable.Empty<string>();
        // The dictionary keys are full paths; the returned enumeration is deferred and has
        // extensions removed.
        return GetNetworkLocations().WithoutExtensions();
    }

    /// <summary>
    ///     READ ONLY
    ///     Get the date the save files were previously updated.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<string> GetSaveDates() {
        UpdateSaves();

        if (!_isSceneLoaded) return Enumerable.Empty<string>();
        // Dates are in d.M.yyyy form, taken from each file's last write time when it was added.
        return GetNetworkDates();
    }

    #endregion Public

    #region Customized Loading

    /// <summary>
    ///     Processes a list of map locatables, spreading out instantiation across multiple frames
    /// </summary>
    /// <param name="mapLocatables">Asynchronous enumerable of map locatables</param>
    /// <param name="token">Cancellation token to abort if need be</param>
    /// <typeparam name="T">Type of map locatable save state</typeparam>
    private async UniTask LoadMapLocatables<T>(IUniTaskAsyncEnumerable<T> mapLocatables, CancellationToken token)
        where T : INetworkSerializable {
        // ForEachAwaitAsync handles one item at a time and awaits the lambda before moving to the
        // next.
        await mapLocatables.ForEachAwaitAsync(async mapLocatble => {
            // Each item takes a ticket from a static counter and may proceed once no more than
            // MaxMapLocatables tickets are ahead of the loaded count. For example, ticket 15 waits
            // while 4 items are loaded (4 + 10 < 15) and goes once the fifth finishes. Both
            // counters are static and never reset by this class, so only their difference matters.
            _loadingPosition++;
            var position = _loadingPosition;
            await UniTask.WaitUntil(() => _loadedMapLocatbales + MaxMapLocatables >= position,
                cancellationToken: token);
            // Types other than the three save states fall through untouched but still count as
            // loaded.
            switch (mapLocatble) {
                case MapLocatableSaveState locatable:
                    await BuildMapLocatableFromSaveState_ServerOnly(locatable);
                    break;
                case DrawingSaveState drawing:
                    await GenerateDrawing_ServerBuildLocatable(drawing);
                    break;
                case MapLocatableGroupSaveState group:
                    await GenerateGroup_ServerBuildLocatable(group);
                    break;
            }

            // Raised only after the build completes; if a build throws, the exception ends the
            // enumeration and the count is not raised.
            _loadedMapLocatbales++;
        }, token);
    }

    /// <summary>
    ///     Load map rulers
    /// </summary>
    /// <param name="savedRulers">Rulers to re-create on server and clients</param>
    private void LoadRulers(List<RulerSaveState> savedRulers) {
        // The list becomes an array because it is passed as an RPC argument.
        var states = savedRulers.ToArray();
        LoadRulers_ServerRPC(states);
    }

    /// <summary>
    ///     Loads map rulers on the server
    /// </summary>
    /// <param name="savedRulers">Rulers to re-create on server and clients</param>
    [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
    private void LoadRulers_ServerRPC(RulerSaveState[] savedRulers) {
        foreach (var ruler in savedRulers) {
            // Entries whose start matches RulerSaveState.NullRuler stand for tapes whose guids
            // could not be read at save time and are skipped.
            if (ruler.tapeStart != RulerSaveState.NullRuler.tapeStart) {
                var asset = BlueprintsProvider.Instance.MeasuringTape;
                if (asset == null) {
                    Logger.Warning(this, "Failed to create measuring tape because reference was null");
                    // A missing tape asset returns from the whole method, so no later ruler in the
                    // array is built either.
                    return;
                }

                var obj = Instantiate(asset);
                var tape = obj.GetComponent<IMeasuringTape>();
                // Both guids are restored first; an asset-attached tape also gets its asset guid,
                // while a free tape is spawned as its own network object.
                tape.SetTapeGuids(ruler.tapeStart, ruler.tapeEnd);
                if (ruler.isAssetAttached) {
                    tape.SetAssetTapeGuid(ruler.tapeStart);
                } else {
                    obj.GetComponent<NetworkObject>().Spawn();
                }

                // TryGetSaveState finds tapes under the UI container, so a tape must be parented
                // there to appear in the next save.
                obj.transform.SetParent(AbsorberSceneManager.Instance.UIContainer.transform);
            }
        }
    }

    /// <summary>
    /// Creates a new map ruler on the server
    /// </summary>
    /// <param name="ownerGuid">Guid of the assigned asset, adjustment combat, or unassigned</param>
    /// <param name="tapeEnd">End location of the ruler</param>
    [Rpc(SendTo.Server, DeferLocal = true, RequireOwnership = false)]
    public void CreateRuler_Rpc(long ownerGuid, NetworkLocation tapeEnd) {
        // DeferLocal is true, so when the server itself calls this RPC, it runs on a later frame
        // instead of immediately.
        var asset = BlueprintsProvider.Instance.MeasuringTape;
        if (asset == null) {
            Logger.Warning(this, "Failed to create measuring tape because reference was null");
            return;
        }

        var obj = Instantiate(asset);
        var tape = obj.GetComponent<IMeasuringTape>();
        // The tape gets its owner guid and an end location converted from the network location; no
        // Spawn call is made in this method.
        tape.SetAssetTapeGuid(ownerGuid);
        tape.SetTapeEndLocation(tapeEnd.ToLocation());
    }

    /// <summary>
    ///     Attempts to build map locatable from save state. Server only.
    /// </summary>
    /// <param name="state">Save state of a map locatable</param>
    /// <returns></returns>
    public async UniTask<UniversalMapLocatable> BuildMapLocatableFromSaveState_ServerOnly(
        MapLocatableSaveState state) {
        // Clients get null and an error log rather than an exception.
        if (!IsServer) {
            Logger.Error(this, "Attempted to call server only code");
            return null;
        }

        return await GenerateMapLocatable_ServerBuildLocatable(state);
    }

    /// <summary>
    ///     Instance map locatable on server
    /// </summary>
    /// <param name="state">Save state of a map locatable</param>
    /// <returns></returns>
    private async UniTask<UniversalMapLocatable> GenerateMapLocatable_ServerBuildLocatable(
        MapLocatableSaveState state) {
        if (IsServer) {
            MapLocatableFactoryBlueprint locatableBlueprint;
            // A non-empty blueprint guid takes precedence and the name lookup is the fallback. The
            // error below names the blueprint by name even when the guid lookup was used.
            if (state.blueprintGuid != Guid.Empty) {
                locatableBlueprint = await BlueprintsProvider.Instance
                    .GetBlueprint(new BlueprintIdentifier(state.blueprintGuid));
            } else {
                locatableBlueprint =
                    await BlueprintsProvider.Instance.GetBlueprint(state.blueprintName.Value);
            }

            if (locatableBlueprint == null) {
                Logger.Error(this, $"Save has invalid unit named {state.blueprintName}");
                return null;
            }

            // The factory receives the blueprint, the location from locatableInfo, the saved name
            // and the saved instance guid.
            var locatable = MapLocatableFactory.Instance.BuildLocatable(
                locatableBlueprint,
                state.locatableInfo.ToLocation(),
                state.locatableName.ToString(),
                state.instanceGuid);
            // Only the render container's local rotation is restored here; position comes from
            // locatableInfo.
            locatable.RenderContainer.transform.localRotation = state.localRenderRot;
            // When a MapLocatablePropertiesNetworkBridge is present, properties go through it;
            // otherwise they are applied directly to LocatableProperties.
            if (locatable.TryGetComponent(out MapLocatablePropertiesNetworkBridge networkBridge)) {
                networkBridge.LoadProperties_ServerOnly(state.properties);
            } else {
                locatable.LocatableProperties.UpdateProperties(state.properties);
            }

            return locatable;
        }

        Logger.Error(this, "Non Server attempting server only code!");

        return null;
    }

    /// <summary>
    /// Creates a map locatable group from a save state
    /// </summary>
    /// <param name="state">Save state of group to build</param>
    private async UniTask GenerateGroup_ServerBuildLocatable(MapLocatableGroupSaveState state) {
        // This uses despawnCancellationToken, not the load source token, so a group build stops on
        // despawn but not when a newer load cancels the load source.
        await AbsorberNetworkSingleton<LocatableGroupingManager>.Instance.LoadGroupFromSaveState_ServerOnlyAsync(
            state, despawnCancellationToken);
    }

    /// <summary>
    ///     Spawn drawing on server from save state 
    /// </summary>
    /// <param name="state">Save state of a drawing</param>
    private async UniTask GenerateDrawing_ServerBuildLocatable(DrawingSaveState state) {
        // The drawing's anchor locatable is built first; if it fails, the drawing data is dropped
        // after an error log.
        var drawing = await GenerateMapLocatable_ServerBuildLocatable(state.locatable);
        if (drawing == null) {
            Logger.Error(this, $"Failed to load drawing at {state.locatable.locatableInfo}");
            return;
        }

        // The prefab is loaded from Resources by name on every call, and DrawnObject is looked up
        // among the children, not only on the root.
        var obj = Instantiate(Resources.Load<GameObject>("PaintedObject"));
        var locatableDrawing = obj.GetComponentInChildren<DrawnObject>();
        // LoadDrawing runs unawaited and is tied to the anchor's destroy token, so the network
        // object is spawned before the drawing data finishes loading, and loading stops if the
        // anchor is destroyed.
        locatableDrawing.LoadDrawing(state.data, drawing, drawing.GetCancellationTokenOnDestroy()).Forget();
        locatableDrawing.NetworkObject.Spawn();
    }

    /// <summary>
    ///     Update Multiple layers render status in a single frame
    /// </summary>
    /// <param name="savedLayers">Layer info</param>
    private void LoadRenderLayers(List<JsonRenderLayer> savedLayers) {
        // Each layer sends its own server RPC; the layer named OSM is never restored from a save.
        foreach (var renderLayer in savedLayers) {
            if (renderLayer.layerName == "OSM") continue;
            RenderLayerManager.Instance.SetLayerStatus_ServerRPC(renderLayer.layerName,
                renderLayer.renderStatus);
        }
    }

    /// <summary>
    ///     Load saved services
    /// </summary>
    /// <param name="state">Active services</param>
    private async UniTask LoadServiceState(ServiceSaveState state, CancellationToken token) {
        // Service restore first waits for the services loader; each await is followed by a token
        // check that returns without applying anything further.
        await ServicesLoader.AwaitServicesLoaded(token);
        if(token.IsCancellationRequested) return;
        // The state is split into texture and elevation service names; an empty name leaves that
        // kind of service unchanged.
        var (tex, elev) = state;
        if (!string.IsNullOrEmpty(tex)) {
            // The texture network manager must be spawned before ToggleService is called; an empty
            // texture name skips only this block, not the elevation one.
            await UniTask.WaitUntil(() => TextureServicesNetworkManager.Instance.IsSpawned,
                cancellationToken: token);
            if(token.IsCancellationRequested) return;
            Logger.Debug(this, "Setting texture layer to " + tex);
            TextureServicesNetworkManager.Instance.ToggleService(tex, true, false);
        }

        if (string.IsNullOrEmpty(elev)) {
            return;
        }

        await UniTask.WaitUntil(() => ElevationServicesNetworkManager.Instance.IsSpawned,
            cancellationToken: token);
        if(token.IsCancellationRequested) return;
        Logger.Debug(this, "Setting elevation layer to " + elev);
        ElevationServicesNetworkManager.Instance.ToggleService(elev, true, false);
    }

    #endregion Customized Loading

    #region File IO

    private async UniTaskVoid InitializeAsync() {
        // Initialization waits for ContentManager first; the autosave loop starts only when IO is
        // enabled, but the save list is built either way.
        await UniTask.WaitUntil(() => ContentManager.IsInitialized);
        if (!_ioDisabled) {
            AutoSaveRoutine(despawnCancellationToken).Forget();
        }

        InitializeSaves();
    }

    /// <summary>
    ///     Adds a save file to the save dictionary
    /// </summary>
    /// <param name="saveName">Path to save file</param>
    private void OnSaveAdded(string saveName) {
        // Failures such as an invalid path are logged and skipped, so one bad file does not stop
        // UpdateSaves from handling the rest.
        try {
            var file = new FileInfo(saveName);
            AddSave(file);
        } catch (Exception e) {
            Logger.ZLogError($"Failed to add save: {saveName}: {e}");
        }
    }

    /// <summary>
    ///     Removes a save file from the save dictionary
    /// </summary>
    /// <param name="saveName">Path to save file</param>
    private void OnSaveDeleted(string saveName) {
        try {
            var file = new FileInfo(saveName);
            // FileInfo turns the path into the same full form that AddSave uses as the dictionary
            // key.
            _saves.Remove(file.FullName);
        } catch (Exception e) {
            Logger.ZLogError($"Failed to delete save: {saveName}: {e}");
        }
    }

    /// <summary>
    ///     Set save result and send to reply location
    /// </summary>
    /// <param name="result">Save result to send</param>
    /// <param name="sender">Location to send to</param>
    private void SetSceneSaveResult(SceneSaveResult result, RpcParams sender) {
        // The target is built from the sender's client id, so only the requesting client receives
        // the result.
        ClientOperationComplete_ClientRPC(result, sender);
    }

    /// <summary>
    /// Save state to file
    /// </summary>
    /// <param name="saveName">Save file to write to</param>
    /// <param name="param">reply info</param>
    [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
    private void SaveSceneState_ServerRPC(string saveName, RpcParams param = default) {
        // The RPC returns at once; the async logic runs unawaited and replies through its own
        // client RPC.
        SaveSceneState_ServerLogic(saveName, param).Forget();
    }

    /// <summary>
    /// Implementation for saving world state to file
    /// </summary>
    /// <param name="saveName">Save file to write to</param>
    /// <param name="param">reply info</param>
    private async UniTaskVoid SaveSceneState_ServerLogic(string saveName, RpcParams param) {
        // The name is reduced to a bare file name with the absv extension; for example, a request
        // for Saves/Mission.json writes Mission with that extension into the saves folder.
        saveName = FormatFileName(saveName);
        await UniTask.SwitchToMainThread();
        // RpcTargetUse.Temp builds a target meant for a single immediate send.
        var reply = RpcTarget.Single(param.Receive.SenderClientId, RpcTargetUse.Temp);
        if (!_isSceneLoaded) {
            Logger.Warning(this, "Attempted to do save/load before session started!");
            var fail = new SceneSaveResult() {
                errMsg = "Attempted to do save/load before session started!",
                errorType = SceneSaveResult.ErrorType.SceneNotReady,
                success = false
            };
            SetSceneSaveResult(fail, param);
            return;
        }

        // _isLoading is a NetworkVariable, so this check also covers loads started by other
        // clients.
        if (_isLoading.Value) {
            Logger.Warning(this, "Attempted to do save/load while another operation is executing");
            var fail = new SceneSaveResult() {
                success = false,
                errorType = SceneSaveResult.ErrorType.SceneNotReady,
                errMsg = "Attempted to do save/load while another operation is executing"
            };
            SetSceneSaveResult(fail, param);
            return;
        }

        // The check runs after formatting, so only the bare file name is tested.
        if (IsFileNameInvalid(saveName)) {
            Logger.Warning(this, "Save file name is invalid");
            var invalid = new SceneSaveResult() {
                errMsg = "Save file name is invalid",
                errorType = SceneSaveResult.ErrorType.InvalidName,
                success = false
            };
            SetSceneSaveResult(invalid, param);
            return;
        }

        try {
            if (!Directory.Exists(_saveFolderPath)) {
                Directory.CreateDirectory(_saveFolderPath);
            }

            // TryGetSaveState logs its own exception; its failure becomes a DataException here so
            // the catch below reports it to the caller.
            if (!TryGetSaveState(out var fullSaveState)) {
                throw new DataException("Failed to save current state");
            }

            // Unity's JsonUtility writes pretty-printed JSON, and the same serializer reads it
            // back on load.
            var json = JsonUtility.ToJson(fullSaveState, true);
            // An existing file with the same name is overwritten.
            var fileName = Path.Combine(_saveFolderPath, saveName);
            await File.WriteAllTextAsync(fileName, json);
            Logger.Debug(this, $"Wrote to file {fileName}");
            var convenience = new SceneSaveResult() {
                success = true
            };
            SetSceneSaveResult(convenience, reply);
            // _lastSave is set only after a successful write, so LastSaveName keeps the earlier
            // name on failure.
            _lastSave = saveName;
        } catch (Exception e) {
            Logger.Error(this, $"{e}");
            var other = new SceneSaveResult() {
                success = false,
                errorType = SceneSaveResult.ErrorType.Other,
                errMsg = e.Message
            };
            SetSceneSaveResult(other, reply);
        } finally {
            // Runs on success and failure alike: the dictionary is refreshed from disk and the
            // loading flag is cleared.
            UpdateSaves();
            _isLoading.Value = false;
        }
    }

    /// <summary>
    /// Load Save state from file
    /// </summary>
    /// <param name="saveName">Save file to read from</param>
    /// <param name="isAutoSave">Whether to load the automatically generated auto saves file</param>
    /// <param name="param">reply informatino</param>
    [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
    private void LoadSceneState_ServerRPC(string saveName, bool isAutoSave, RpcParams param = default) {
        // The RPC returns at once and the unawaited logic replies through the client RPC.
        LoadSceneState_ServerLogic(saveName, isAutoSave, param).Forget();
    }

    /// <summary>
    /// Implementation for loading world state from a file
    /// </summary>
    /// <param name="saveName">Save file to read from</param>
    /// <param name="isAutoSave">Whether to load from auto save directory</param>
    /// <param name="param">reply info</param>
    private async UniTaskVoid LoadSceneState_ServerLogic(string saveName, bool isAutoSave, RpcParams param) {
        // formattedName is only the last of the paths tried below; the raw name is tried before
        // it.
        var formattedName = FormatFileName(saveName);
        var reply = RpcTarget.Single(param.Receive.SenderClientId, RpcTargetUse.Temp);
        var fail = new SceneSaveResult {
            success = false,
        };
        await UniTask.SwitchToMainThread();
        if (!_isSceneLoaded) {
            Logger.Warning(this, "Attempted to do save/load before session started!");
            fail.errMsg = "Attempted to do save/load before session started!";
            fail.errorType = SceneSaveResult.ErrorType.SceneNotReady;
            SetSceneSaveResult(fail, reply);
            return;
        }

        if (_isLoading.Value) {
            Logger.Warning(this, "Attempted to do save/load while another operation is executing");
            fail.errorType = SceneSaveResult.ErrorType.SceneNotReady;
            fail.errMsg = "Attempted to do save/load while another operation is executing";
            SetSceneSaveResult(fail, reply);
            return;
        }

        // The folder must exist even for an autosave load, because this check comes before the
        // autosave branch.
        if (!Directory.Exists(_saveFolderPath)) {
            Logger.Warning(this, "Save directory does not exit!");
            fail.errorType = SceneSaveResult.ErrorType.FileIOError;
            fail.errMsg = "Save directory does not exit!";
            SetSceneSaveResult(fail, reply);
            return;
        }

        // Paths are tried in order: the autosave path, the requested file name as given inside the
        // folder, then the formatted name. For example, Mission.absv matches the second, while
        // Mission matches only the third, once the extension has been added.
        var storeSaveName = isAutoSave ? AutoSaveLocation : Path.Combine(_saveFolderPath, Path.GetFileName(saveName));
        var validSaveName = Path.Combine(_saveFolderPath, formattedName);
        var path = String.Empty;

        // Set path where the save file lies
        if (isAutoSave) {
            path = AutoSaveLocation;
        } else if (File.Exists(storeSaveName)) {
            path = storeSaveName;
        } else if (File.Exists(validSaveName)) {
            path = validSaveName;
        }

        // An empty path means no candidate file existed.
        if (String.IsNullOrEmpty(path)) {
            Logger.Error(this, $"Save file does not exit!");
            fail.errorType = SceneSaveResult.ErrorType.FileIOError;
            fail.errMsg = "Save file does not exit!";
            SetSceneSaveResult(fail, reply);
            return;
        }

        // The flag is raised before any reading, so other saves, loads and the periodic autosave
        // back off while the scene is rebuilt.
        _isLoading.Value = true;
        // An earlier load that is still running is canceled, and the new source is also canceled
        // when this object is destroyed.
        _loadSource?.Cancel();
        _loadSource = new CancellationTokenSource();
        _loadSource.RegisterRaiseCancelOnDestroy(this);
        try {
            // Parse save file
            var json = await File.ReadAllTextAsync(path);
            var state = JsonUtility.FromJson<FullSaveState>(json);
            // A save written without a name takes the requested name.
            if (String.IsNullOrEmpty(state.baseData.saveName)) {
                state.baseData.saveName = saveName;
            }

            // Files older than SaveVersion are rejected; newer versions pass this check and are
            // read as current.
            if (state.baseData.version < SaveVersion) {
                Logger.Error(this, "Save version mismatch!");
                _isLoading.Value = false;
                var versionMismatch = new SceneSaveResult() {
                    success = false,
                    errorType = SceneSaveResult.ErrorType.VersionMismatch,
                    errMsg = "Save version mismatch!"
                };
                SetSceneSaveResult(versionMismatch, reply);
                return;
            }

            Logger.Information(this, "Loaded save " + saveName + " from file, Setting up Scene!");
            // Base scene data is sent first, and one frame passes before layers and objects are
            // restored.
            LoadSceneState_ServerRPC(state.baseData);
            await UniTask.NextFrame();
            LoadRenderLayers(state.renderLayers);
            LoadRulers(state.rulerSaves);
            Logger.Information(this, "loading mapLocatables....");
            // Map locatables, then drawings, then groups are loaded in three separate passes, each
            // throttled by LoadMapLocatables.
            await LoadMapLocatables(state.mapLocatables.ToUniTaskAsyncEnumerable(), _loadSource.Token);
            Logger.Information(this, "loading drawings....");
            await LoadMapLocatables(state.drawingLocatables.ToUniTaskAsyncEnumerable(), _loadSource.Token);
            Logger.Information(this, "loading mapLocatable groups");
            await LoadMapLocatables(state.locatableGroups.ToUniTaskAsyncEnumerable(), _loadSource.Token);
            Logger.Information(this, $"loading service states: {state.serviceState}");
            await LoadServiceState(state.serviceState, _loadSource.Token);
            var convenience = new SceneSaveResult {
                success = true,
            };
            Logger.Information(this, "Loaded save!");
            SetSceneSaveResult(convenience, reply);
        } catch (Exception e) {
            // Any exception, including cancellation of the load source, is sent back as
            // ErrorType.Other with its message; the finally clears the flag in every case.
            var other = new SceneSaveResult {
                success = false,
                errorType = SceneSaveResult.ErrorType.Other,
                errMsg = e.Message
            };
            SetSceneSaveResult(other, reply);
        } finally {
            _isLoading.Value = false;
        }
    }

    /// <summary>
    /// Rename a save file
    /// </summary>
    /// <param name="saveName">Save to rename</param>
    /// <param name="newSaveName">New name of save</param>
    [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
    private void RenameSave_ServerRpc(string saveName, string newSaveName) {
        // Both names are stripped to a file name and given the absv extension, so renaming Old to
        // New moves Saves/Old to Saves/New, each with the extension. File.Move throws if the
        // target exists or the source is missing, and that error is only logged.
        var saveFile = Path.Combine(_saveFolderPath, Path.GetFileName(saveName).AddFileExtension(FileExtensions.FileEndExtensions.absv));
        var newSaveFile = Path.Combine(_saveFolderPath, Path.GetFileName(newSaveName).AddFileExtension(FileExtensions.FileEndExtensions.absv));
        try {
            File.Move(saveFile, newSaveFile);
        } catch (Exception e) {
            Logger.Error(this, $"Failed to move file from {saveFile} to {newSaveFile}: {e}");
        } finally {
            // The dictionary is refreshed even after a failed move.
            UpdateSaves();
        }
    }

    /// <summary>
    /// Delete save from directory
    /// </summary>
    /// <param name="saveName">Save to delete</param>
    [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
    private void DeleteSave_ServerRpc(string saveName) {
        // Unlike rename, delete first checks that the session has started and the folder exists.
        if (!_isSceneLoaded) {
            Logger.Error(this, "Attempted to delete before session started!");
            return;
        }

        if (!Directory.Exists(_saveFolderPath)) {
            Logger.Critical(this, "Save directory does not exit!");
            return;
        }

        // Formatting drops any directory part and any other extension before the path is built.
        saveName = FormatFileName(saveName);
        var path = Path.Combine(_saveFolderPath, saveName);

        try {
            // File.Delete does not throw for a missing file, so deleting an unknown save only
            // refreshes the list.
            File.Delete(path);
        } catch (Exception e) {
            Logger.Error(this, $"Failed to delete save {path}: {e}");
        } finally {
            UpdateSaves();
        }
    }

    /// <summary>
    /// Setup save file dictionary
    /// </summary>
    private void InitializeSaves() {
        // If not spawned is waiting for re spawn
        if (!IsSpawned || !IsServer) {
            // Clients and unspawned instances stop here; UpdateSaves has the same guard.
            return;
        }

        // A newly created folder holds no saves, so the dictionary is cleared and the method
        // returns before the polling loop is started.
        if (!Directory.Exists(_saveFolderPath)) {
            Directory.CreateDirectory(_saveFolderPath);
            _saves.Clear();
            return;
        }

        // Every existing file is added once here; afterwards, polling picks up changes.
        var files = ReadFiles();
        foreach (var file in files) {
            AddSave(file);
        }

        LookForSaveChanges(despawnCancellationToken).Forget();
    }

    /// <summary>
    /// Check for save files that have been added plugged into the save directory
    /// </summary>
    /// <param name="token">Cancellation token</param>
    private async UniTaskVoid LookForSaveChanges(CancellationToken token) {
        // Polls once a minute until despawn or until the object becomes inactive; files added or
        // removed outside the application appear within that interval.
        while (!token.IsCancellationRequested && gameObject.activeSelf) {
            UpdateSaves();
            await UniTask.Delay(_saveLookupRefresh, cancellationToken: token);
        }
    }

    /// <summary>
    /// Autsave scene state to file, used for saving if a user does not do so.
    /// </summary>
    /// <param name="token">Cancellation token</param>
    private async UniTaskVoid AutoSaveRoutine(CancellationToken token) {
        // The first autosave comes one interval after start, and the delays ignore time scale.
        // Each write uses destroyCancellationToken, while the loop itself follows the despawn
        // token.
        await UniTask.Delay(_autoSaveDelay, true, cancellationToken: token);
        while (!token.IsCancellationRequested && gameObject.activeSelf) {
            await AutoSaveSceneStateAsync(destroyCancellationToken);
            await UniTask.Delay(_autoSaveDelay, true, cancellationToken: token);
        }
    }

    /// <summary>
    /// Asynchronously autosave scene state to file
    /// </summary>
    /// <param name="token">Cancellation token</param>
    private async UniTask AutoSaveSceneStateAsync(CancellationToken token) {
        // Skipped while a save or load holds the flag, so the periodic autosave does not capture a
        // scene mid-rebuild; the next interval tries again.
        if (_isLoading.Value) {
            return;
        }

        // Attempt to generate save state for crucial components
        if (!TryGetSaveState(out var fullSaveState)) {
            Logger.Error(this, "Failed to get save state for autosave");
            return;
        }

        Logger.Debug(this, "[AutoSave] Writing auto-save Async");
        try {
            var json = JsonUtility.ToJson(fullSaveState, true);
            // Failures are logged at debug level only and never reach a caller.
            await File.WriteAllTextAsync(AutoSaveLocation, json, token);
            Logger.Debug(this, "[AutoSave] Wrote auto-save async");
        } catch (Exception e) {
            Logger.Debug(this, $"[AutoSave] Failed to write auto-save Async: {e}");
        }
    }

    /// <summary>
    /// Synchronous implementation of save state, used for when application exits. Can't do async, since application
    /// will abort above code, resulting in possibly a corrupted save
    /// </summary>
    /// <param name="isShuttingDown">Whether application is shutting down</param>
    private void AutoSaveSceneState(bool isShuttingDown) {
        // Attempt to generate save state for crucial components
        if (!TryGetSaveState(out var fullSaveState, isShuttingDown)) {
            Logger.Error(this, "[AutoSave] Failed to get save state for autosave");
            return;
        }

        // Unlike the async version, this method has no _isLoading check, so the quit autosave is
        // written even during a load; isShuttingDown stops TryGetSaveState from raising the flag.
        Logger.Debug(this, "[AutoSave] Writing auto-save");
        try {
            var json = JsonUtility.ToJson(fullSaveState, true);
            // The synchronous write finishes before the method returns.
            File.WriteAllText(AutoSaveLocation, json);
            Logger.Debug(this, "[AutoSave] Wrote auto-save");
        } catch (Exception e) {
            Logger.Debug(this, $"[AutoSave] Failed to write auto-save: {e}");
        }
    }

    /// <summary>
    /// Generates a full save state
    /// </summary>
    /// <param name="save">Save state out</param>
    /// <param name="isShuttingDown">Whether application is shutting down</param>
    /// <returns> If scene state could be generated </returns>
    private bool TryGetSaveState([NotNullWhen(true)] out FullSaveState? save, bool isShuttingDown = false) {
        // The flag is raised while the state is gathered and then restored to its prior value, not
        // simply cleared, so a load in progress keeps its flag. At shutdown it is not raised, but
        // the finally still writes back the prior value.
        var wasLoading = _isLoading.Value;
        try {
            if (!isShuttingDown) {
                _isLoading.Value = true;
            }

            var state = new NetworkSceneSaveState() {
                mapCenter = ActiveMap.Current.GetMapCenterLatLong().ToNetworkLocation(),
                mapZoom = ActiveMap.Current.GetZoomLevel(),
                mapSize = ActiveMap.Current.GetMapDimensions(),
                version = SaveVersion
            };
            // Plain map locatables are the ones returned for the toolbox and camera tags; drawings
            // are gathered separately through the drawing tag.
            var mapLocatables = MapLocatableManager.Instance
                .GetMapLocatablesByTag("toolbox", "camera")
                .Where(x => x != null)
                .Select(x => x.GetSaveState(true))
                .ToList();
            // This query is deferred and runs at the ToList call inside this try, so any exception
            // it throws is still caught.
            var drawings = MapLocatableManager.Instance
                .GetMapLocatablesByTag("drawing")
                .Where(x => x != null)
                .Select(x => {
                    x.TryGetMapLocatableComponent(out DrawnObject drawn);
                    // A drawing without a DrawnObject yields a default entry instead of being
                    // skipped.
                    if (drawn == null) return default;

                    var visuals = new List<Vector3>();
                    foreach (var nPoint in drawn.visualPoints) {
                        visuals.Add(nPoint);
                    }

                    // A missing network color or point size falls back to red and 1.
                    var drawingData = new NetworkDrawingData() {
                        visualPoints = visuals.ToArray(),
                        color = drawn.NetworkColor?.Value ?? Color.red,
                        pointSize = drawn.PointSize?.Value ?? 1f
                    };
                    return new DrawingSaveState() {
                        locatable = x.GetSaveState(true),
                        data = drawingData
                    };
                });
            var rulers = AbsorberSceneManager.Instance.UIContainer
                .GetComponentsInChildren<IMeasuringTape>()
                .Where(x => x != null)
                .Select(x => {
                    // A tape whose guids cannot be read is saved as NullRuler, so the list keeps
                    // one entry per tape; loading skips these.
                    if (x.GetTapeGuids(out var start, out var end, out var isAssetAttached)) {
                        return new RulerSaveState() {
                            tapeStart = start,
                            tapeEnd = end,
                            isAssetAttached = isAssetAttached
                        };
                    }

                    return RulerSaveState.NullRuler;
                });
            // The first texture layer whose flag is true becomes the active service, or an empty
            // string when none is set; elevation works the same way.
            var tex = TextureServiceManager.Instance.GetLayers().AsValueEnumerable()
                .Where(x => x.Item2)
                .Select(x => x.Item1)
                .FirstOrDefault() ?? string.Empty;
            var elev = ElevationServiceManager.Instance.GetLayers().AsValueEnumerable()
                .Where(x => x.Item2)
                .Select(x => x.Item1)
                .FirstOrDefault() ?? string.Empty;
            var groups = AbsorberNetworkSingleton<LocatableGroupingManager>.Instance.GetAllGroupsServerOnly()
                .Select(x => x.GetGroupSaveState(true));
            // Every deferred query above is materialized here, still inside the try.
            save = new FullSaveState() {
                baseData = state,
                serviceState = new ServiceSaveState() {
                    activeTextureService = tex,
                    activeElevationService = elev
                },
                mapLocatables = mapLocatables.ToList(),
                drawingLocatables = drawings.ToList(),
                renderLayers = RenderLayerManager.Instance.GetRenderLayers()
                    .Select(x => new JsonRenderLayer(x))
                    .ToList(),
                rulerSaves = rulers.ToList(),
                locatableGroups = groups.ToList()
            };
            return true;
        } catch (Exception e) {
            Logger.Error(this, $"Failed to create save: {e}");
        } finally {
            _isLoading.Value = wasLoading;
        }

        // Reached only after an exception; save is null whenever false is returned.
        save = null;
        return false;
    }

    /// <summary>
    /// Read all file info from local save directory
    /// </summary>
    /// <returns> File info objects of files in save directory </returns>
    private FileInfo[] ReadFiles() {
        // Only files with the absv extension at the top level of the folder are listed.
        var directory = new DirectoryInfo(_saveFolderPath);
        return directory.GetFiles($"*{FileExtensions.FileEndExtensions.absv}");
    }

    /// <summary>
    /// Add save file to local and network save dictionaries
    /// </summary>
    /// <param name="file">File to include</param>
    private void AddSave(FileInfo file) {
        // The key is the file's full path and the value is its last write date as d.M.yyyy,
        // without leading zeros.
        _saves.Add(new FixedString4096Bytes(file.FullName), new FixedString512Bytes(file.LastWriteTime.ToString("d.M.yyyy")));
    }

    /// <summary>
    /// Read changes to save files previous and prodcue added and deleted lists
    /// </summary>
    /// <returns>Added and delete list</returns>
    private (IEnumerable<string> added, IEnumerable<string> deleted) ChangedFiles() {
        // Both sides are copied into arrays, so the diff is a snapshot and UpdateSaves can change
        // _saves while enumerating the results.
        var fileInfos = ReadFiles()
            .AsValueEnumerable()
            .Select((file) => file.FullName)
            .ToArray();

        var networkFiles = GetNetworkLocations()
            .AsValueEnumerable()
            .ToArray();

        // Set difference on full paths: with A and B on disk and B and C in the dictionary, A is
        // added and C is deleted. Except also drops duplicates.
        var added = fileInfos.Except(networkFiles);
        var deleted = networkFiles.Except(fileInfos);
        return (added, deleted);
    }

    /// <summary>
    /// Update save all file dictionaries
    /// </summary>
    private void UpdateSaves() {
        // Server only; clients receive changes through dictionary replication.
        if (!IsSpawned || !IsServer) {
            return;
        }

        // Additions are processed before deletions.
        var (added, deleted) = ChangedFiles();
        foreach (var s in added) {
            OnSaveAdded(s);
        }

        foreach (var s in deleted) {
            OnSaveDeleted(s);
        }
    }

    /// <summary>
    /// Appends save file name with file end extension
    /// </summary>
    /// <param name="fileName">Save name</param>
    /// <returns> Save name with file end extension </returns>
    private string FormatFileName(string fileName) {
        // Any directory part and extension are replaced; for example, saves/Mission.json becomes
        // Mission with the absv extension.
        return Path.GetFileNameWithoutExtension(fileName).AddFileExtension(FileExtensions.FileEndExtensions.absv);
    }

    /// <summary>
    /// Checks whether a save file name contains invalid characters or consists of the extension only
    /// </summary>
    /// <param name="fileName">Save file name with extension</param>
    /// <returns> If the file name is invalid </returns>
    internal static bool IsFileNameInvalid(string fileName) {
        // Rejects the path characters < > : " / \ | ? * and a name made of the extension alone;
        // for example, a?b.absv is invalid and Mission.absv is valid.
        return Regex.IsMatch(fileName, "[<>:\"/\\\\|?*]") || fileName == ".absv";
    }

    /// <summary>
    /// Gets all save file paths
    /// </summary>
    /// <returns> Enumerator of save files paths </returns>
    private IEnumerable<string> GetNetworkLocations() {
        // Keys are converted from fixed strings on each enumeration, and the query is deferred.
        return _saves.Keys.Select(l => l.ToString());
    }

    /// <summary>
    /// Gets all save file last edited dates
    /// </summary>
    /// <returns> Enumerator of save file edited dates </returns>
    private IEnumerable<string> GetNetworkDates() {
        return _saves.Values.Select(date => date.ToString());
    }

    #endregion


    /// <summary>
    /// Result the server sends to the requesting client; errorType stays None when it is not set,
    /// as it is for successes.
    /// </summary>
    public struct SceneSaveResult : INetworkSerializable {
        public enum ErrorType {
            None = 0,
            InvalidName,
            SceneNotReady,
            FileIOError,
            VersionMismatch,
            Other
        }

        public bool success;
        public ErrorType errorType;
        public string errMsg;

        /// <summary>
        /// A null or empty errMsg is replaced with none before serializing, on both the writing and
        /// the reading side, so a received result always carries a message and a success arrives
        /// with none.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter {
            if (string.IsNullOrEmpty(errMsg)) {
                errMsg = "none";
            }

            serializer.SerializeValue(ref success);
            serializer.SerializeValue(ref errorType);
            serializer.SerializeValue(ref errMsg);
        }
    }
}
}
