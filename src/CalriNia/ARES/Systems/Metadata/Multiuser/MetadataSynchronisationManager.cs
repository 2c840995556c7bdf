/*
 * Keeps remote-model metadata in step across a multi-user session. When a remote file is
 * requested, the requester broadcasts a binary request by remote method, and only the owner named
 * in it answers. The owner first sends a status callback, either None or an announcement carrying
 * the metadata name, and then the serialized, optionally gzip-compressed bytes. The requester
 * decodes them through the metadata manager, matches the result to scene files and confirms
 * receipt so the owner can clear its sending list. Serialized bytes may be cached per metadata id
 * so that sends skip serialization, and all per-session lists are cleared once the connection
 * leaves the session.
 */
#region Using Directives

using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.MultiUser.FileSharing;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.MetadataProviderService;
using CalriNia.Services.MultiUser;
using ModestTree;
using Sirenix.Serialization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

#endregion // Using Directives

namespace CalriNia.ARES.Systems.Metadata.Multiuser
{
    using Metadata = CalriNia.Services.MetadataProviderService.Metadata;

    /// <summary>
    /// Its FileSharingMediator, MultiUserModel and MetadataManager must be injected by Zenject
    /// before Start, because RegisterEvents dereferences the metadata manager and the mediator
    /// without null checks.
    /// </summary>
    public class MetadataSynchronisationManager : MonoBehaviour
    {
        #region Member Variables

        // ==== Start Fields ====
        [Tooltip("Drastically reduces the amount of data that needs to be sent (up to 96%) in exchange for some additional CPU processing.")]
        [SerializeField] private bool _compressMetadataBytes = true;

        /// <summary>
        /// This field is static and not serialized, so it is not set from the inspector. It gates
        /// only the extra log calls and is passed on to the gzip helper.
        /// </summary>
        [Tooltip("Provides additional Logs for tracking the synchronisation behaviour in detail.")]
        private static bool _enableVerboseLogging = false;

        /// <summary>
        /// When false, neither SerializeInitialMetadataAsync nor AddMetadataToCacheAsync stores
        /// anything, and SendMetadataAsync serializes on demand for every send.
        /// </summary>
        [Tooltip("Will serialize all available Metadata directly after it is available and caches it (so it does not need to be done after each request and for each User in the MultiUser).")]
        [SerializeField] private bool _cacheMetadataBytes = true;

        /// <summary>
        /// Checked only in AddMetadataToCacheAsync. The session-start pass in
        /// SerializeInitialMetadataAsync ignores it, since that pass is itself triggered by
        /// creating or joining a session.
        /// </summary>
        [Tooltip("Limits the caching to active MultiUser sessions (and would thus not be immediately available when starting a MultiUser session).")]
        [SerializeField] private bool _doOnlyCacheInMultiuser = false;

        [Tooltip("Clears all cached Data when a MultiUser session ended.")]
        [SerializeField] private bool _disposeCachedDataAfterMultiUserSession = false;

        /// <summary>
        /// Ids whose bytes ConvertMetadataToBytesAsync is producing right now. SendMetadataAsync
        /// waits while an id is here and not yet cached, and AddMetadataToCacheAsync skips such ids
        /// so the same metadata is not serialized twice at once.
        /// </summary>
        [Tooltip("Metadata that is being cached currently.")]
        private readonly HashSet<Guid> _cachingMetadata = new();

        /// <summary>
        /// Finished payloads keyed by metadata id, holding the binary save data after optional
        /// compression, so they can be sent as they are. The dictionary is concurrent because the
        /// session-start pass adds from many tasks at once, and TryAdd keeps the first entry when
        /// two writers race.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, byte[]> _availableCachedMetadataBytes = new();

        /// <summary>
        /// Requests this instance issued and is still waiting on. Entries are compared by equality,
        /// so a second request for the same file is refused until a None callback or the received
        /// data removes the first one.
        /// </summary>
        [Tooltip("Requested Metadata for the current Instance.")]
        public List<MetadataRequest> _requestedMetadata = new();

        /// <summary>
        /// Responses this owner has sent but that have not yet been confirmed, one per requester
        /// and request. An entry is removed by RPC_ReceiveMetadataSentCallback or when the send
        /// fails.
        /// </summary>
        [Tooltip("Pending Metadata that is being sent currently.")]
        private List<MetadataResponse> _sendingMetadata = new();

        /// <summary>
        /// Metadata names announced by an owner and not yet received. RPC_ReceiveMetadataAsync
        /// drops any deserialized metadata whose name is not in this list.
        /// </summary>
        [Tooltip("Pending Metadata that is being received currently.")]
        private readonly List<string> _pendingRemoteMetadataIds = new();

        /// <summary>
        /// Names of metadata that arrived from other instances. They are used to skip caching such
        /// metadata locally and to delete it from the manager in RemoveRemoteMetadata when the
        /// session ends.
        /// </summary>
        [Tooltip("Successfully received Metadata.")]
        private readonly List<string> _receivedRemoteMetadataIds = new();

        /// <summary>
        /// Set true while SerializeInitialMetadataAsync awaits its batch, and set back to false
        /// when the batch finishes or the session data is disposed.
        /// </summary>
        [SerializeField]
        private bool _isCachingInitialMetadataBytes = false;

        [Inject] private FileSharingMediator _fileSharingMediator;
        [Inject] private MultiUserModel _sessionSettings;
        [Inject] private MetadataManager _metadataManager;
        /// <summary>
        /// These are resolved in RegisterEvents rather than injected, so they stay null until all
        /// services are initialized. OnDestroy treats a null _multiUserService as a sign that
        /// registration never happened.
        /// </summary>
        private CalriniaMetadataProviderService _metadataService;
        private MultiUserService _multiUserService;
        /// <summary>
        /// Remembers the role from the last session event. The value NotInSession tells
        /// MultiUserService_ConnectionStateChanged that there is no session data to dispose.
        /// </summary>
        private MultiUserRole _multiUserRole;

        private bool IsCachingData => _cachingMetadata?.Count != 0;

        private List<Guid> AvailableCachedMetadataBytes => _availableCachedMetadataBytes?.Keys.ToList();

        private Dictionary<string, Metadata> _allMetadata =>
            _metadataManager != null ? _metadataManager.MetadataCollection : null;

        private bool IsRequestingData => _requestedMetadata?.Count != 0;

        private bool IsSendingData => _sendingMetadata?.Count != 0;

        private bool IsReceivingData => _pendingRemoteMetadataIds?.Count != 0;

        /// <summary>
        /// The property pattern is false when the service is still null, so every send attempted
        /// before registration is skipped without an error.
        /// </summary>
        private bool CanSendRPC => _multiUserService is { IsInSession: true };

        /// <summary>
        /// Remote methods reach every instance, so each RPC_ handler calls this and acts only when
        /// the id carried in the call equals the local connection id.
        /// </summary>
        private bool IsTargetRPCReceiver(int targetIssuerID) => targetIssuerID == _multiUserService.LocalConnectionId;

        #endregion // Member Variables


        #region MonoBehaviour Functions

        private void Start()
        {
            // RegisterEvents fetches services through CalnoDex, so it runs at once only if all
            // services are ready and is otherwise deferred to the all-initialized event.
            if (CalnoDex.AreAllServicesInitialized)
                RegisterEvents();
            else
                CalnoDex.RegisterToAllServicesInitializedEvent(_ => RegisterEvents());
        }

        private void OnDestroy()
        {
            // A null service means RegisterEvents never ran, so there are no handlers to detach.
            if (_multiUserService == null)
                return;

            UnregisterEvents();
        }

        #endregion // MonoBehaviour Functions


        #region Events

        private void RegisterEvents()
        {
            // The provider service must be assigned before FileSharingMediator_RemoteFileRequested
            // can run, because that handler reads IsListeningForMetadata from it.
            _metadataService = _metadataManager.MetadataProviderService;
            _metadataManager.MetadataAdded += MetadataManager_MetadataAdded;
            _metadataManager.MetadataRemoved += MetadataManager_MetadataRemoved;

            _multiUserService = CalnoDex.GetService<MultiUserService>();
            _multiUserService.SessionCreated += MultiUserService_SessionCreated;
            _multiUserService.SessionJoined += MultiUserService_SessionJoined;
            _multiUserService.ConnectionStateChanged += MultiUserService_ConnectionStateChanged;

            _fileSharingMediator.RemoteFileRequested += FileSharingMediator_RemoteFileRequested;
        }

        private void UnregisterEvents()
        {
            if (_metadataManager != null)
            {
                _metadataManager.MetadataAdded -= MetadataManager_MetadataAdded;
                _metadataManager.MetadataRemoved -= MetadataManager_MetadataRemoved;
            }

            if (_multiUserService != null)
            {
                _multiUserService.SessionCreated -= MultiUserService_SessionCreated;
                _multiUserService.SessionJoined -= MultiUserService_SessionJoined;
                _multiUserService.ConnectionStateChanged -= MultiUserService_ConnectionStateChanged;
            }

            if (_fileSharingMediator != null)
            {
                _fileSharingMediator.RemoteFileRequested -= FileSharingMediator_RemoteFileRequested;
            }
        }

        private void MetadataManager_MetadataAdded(Metadata metadata)
        {
            // Fire-and-forget: the returned task is discarded, so an exception thrown during
            // serialization is not observed by the event raiser.
            Task _ = AddMetadataToCacheAsync(metadata);
        }

        private void MetadataManager_MetadataRemoved(Guid metadataId, string metadataName)
        {
            RemoveMetadataFromCache(metadataId, metadataName);
        }

        private void MultiUserService_SessionCreated(SessionInfo sessionInfo)
        {
            // The host caches all imported metadata when the session starts, so that the first
            // incoming requests can be answered from the cache.
            _multiUserRole = MultiUserRole.Host;
            _ = SerializeInitialMetadataAsync();
        }

        private async void MultiUserService_SessionJoined(SessionInfo sessionInfo)
        {
            // Any role other than Client returns here, which leaves host setup to
            // MultiUserService_SessionCreated.
            if (_multiUserService.Role != MultiUserRole.Client)
                return;

            _multiUserRole = MultiUserRole.Client;

            await SerializeInitialMetadataAsync();
        }

        private void MultiUserService_ConnectionStateChanged(ConnectionState connectionState)
        {
            // Disposal happens once per session. It runs only when the connection is no longer in
            // a session and a role is still remembered, and the finally block resets the role so
            // later state changes return early.
            if (_multiUserService.IsInSession || _multiUserRole == MultiUserRole.NotInSession)
                return;

            try
            {
                DisposeMultiUserData();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                // The exception is rethrown after logging, and the finally block still resets the
                // role before it propagates.
                throw;
            }
            finally
            {
                _multiUserRole = MultiUserRole.NotInSession;
            }
        }

        #endregion // Events


        #region Metadata Cache Functions

        private async UniTask SerializeInitialMetadataAsync()
        {
            if (_cacheMetadataBytes == false)
                return;

            // _allMetadata is read here without a null check, so the metadata manager must already
            // be injected. An empty collection ends the pass before any work is started.
            _isCachingInitialMetadataBytes = _allMetadata.Any();

            if (_isCachingInitialMetadataBytes == false)
                return;

            Stopwatch stopWatch = Stopwatch.StartNew();

            // Only Imported or Transformed metadata are serialized, so Pending or Receiving
            // placeholders created for remote data are skipped. Each item becomes its own task,
            // which makes all conversions run concurrently while WhenAll waits for the slowest.
            // For example, with three imported items of which one is already cached, three tasks
            // start and two of them convert.
            UniTask[] tasks = _allMetadata.Values
               .Where(metadata => metadata.ImportState is MetadataImportState.Imported or MetadataImportState.Transformed)
               .Select(async UniTask (metadata) =>
               {
                   if (_availableCachedMetadataBytes.TryGetValue(metadata.Id, out byte[] _) == false)
                   {
                       // Convert to bytes
                       byte[] serializedBytes = await ConvertMetadataToBytesAsync(metadata);
                       // Store
                       _availableCachedMetadataBytes.TryAdd(metadata.Id, serializedBytes);
                   }
               }).ToArray();

            await UniTask.WhenAll(tasks);

            _isCachingInitialMetadataBytes = false;

            stopWatch.Start();

            if (_enableVerboseLogging)
                Debug.Log($"[{nameof(MetadataSynchronisationManager)}] Serializing" +
                          $" '{tasks.Length}' Metadata sets for eased MultiUser access took" +
                          $" '{stopWatch.ElapsedMilliseconds}' ms..");
        }

        private async Task AddMetadataToCacheAsync(Metadata metadata)
        {
            // Returns without work when caching is off, when the metadata has only remote data, or
            // when caching is limited to sessions and no session is active.
            if (_cacheMetadataBytes == false
               || metadata.HasOnlyRemoteData
               || (_doOnlyCacheInMultiuser && _multiUserService.IsInSession == false))
            {
                return;
            }

            // Metadata that came from another instance is matched by name against
            // _receivedRemoteMetadataIds, so it is never cached here for sending on.
            if (_availableCachedMetadataBytes.TryGetValue(metadata.Id, out byte[] _)
               || _receivedRemoteMetadataIds.Any(x => x.Equals(metadata.Name)))
            {
                // Already cached
                return;
            }

            // A second MetadataAdded for an id that is still converting returns here, and the
            // first conversion stores the bytes.
            if (_cachingMetadata.Contains(metadata.Id))
            {
                if (_enableVerboseLogging)
                    Debug.LogWarning($"[{nameof(MetadataSynchronisationManager)}] Currently already caching" +
                             $" Metadata \"{metadata.Name}\" with ID \"{metadata.Id}\"..");

                return;
            }

            // Convert to bytes
            byte[] serializedBytes = await ConvertMetadataToBytesAsync(metadata);
            // TryAdd leaves in place any entry added meanwhile, for example by the session-start
            // pass.
            _availableCachedMetadataBytes.TryAdd(metadata.Id, serializedBytes);
        }

        private void RemoveMetadataFromCache(Guid metadataId, string metadataName)
        {
            // Removing an id with no cached bytes does nothing, and the log fires only when an
            // entry was actually removed.
            if (_availableCachedMetadataBytes.TryRemove(metadataId, out byte[] _))
            {
                if (_enableVerboseLogging)
                    Debug.Log($"[{nameof(MetadataSynchronisationManager)}] Removed cached bytes for" +
                              $" Metadata \"{metadataName}\" with ID \"{metadataId}\"..");
            }
        }

        /// <summary>
        /// Builds the same payload that SendMetadataAsync builds without a cache. The manager
        /// serializes to a string, which is wrapped in MetadataSaveData, binary-serialized on a
        /// worker thread through Task.Run and then optionally gzip-compressed. The id stays in
        /// _cachingMetadata for the whole conversion so that senders can wait for it.
        /// </summary>
        private async Task<byte[]> ConvertMetadataToBytesAsync(Metadata metadata)
        {
            // Set caching flag
            _cachingMetadata.Add(metadata.Id);

            // Serialize
            string serializedFile = await _metadataManager.SerializeMetadataAsync(metadata);

            // Convert to bytes
            MetadataSaveData metadataSaveData = new(serializedFile);
            byte[] serializedBytes =
                await Task.Run(() => SerializationUtility.SerializeValue(metadataSaveData, DataFormat.Binary));

            // Compress
            if (_compressMetadataBytes)
                serializedBytes = await GzipCompressionHelper.CompressBytesAsync(serializedBytes,
                    _enableVerboseLogging);

            // Remove caching flag
            _cachingMetadata.Remove(metadata.Id);

            return serializedBytes;
        }

        #endregion // Metadata Cache Functions


        #region Request & Receive Functions

        /// <summary>
        /// Entry point on the requesting instance. It builds a request from the remote model data,
        /// then either asks the owner for the metadata or, when a usable local copy exists, assigns
        /// that copy to the scene file directly.
        /// </summary>
        private void FileSharingMediator_RemoteFileRequested(SceneFileInfo sceneFileInfo)
        {
            CalnoDex.DebugLog("Handling callback for remote file requested", this);

            // Nothing is requested while metadata is disabled or the provider service is not
            // listening.
            if (_metadataManager.AreMetadataEnabled == false || _metadataService.IsListeningForMetadata == false)
                return;

            if (sceneFileInfo.IsRemoteModel == false)
                CalnoDex.DebugLogError("Received an invalid request as the SceneFileInfo" +
                                                   " does not contain any Remote Model..", this);

            MetadataRequest metadataRequest = new(sceneFileInfo.RemoteModelData);

            // Duplicate guard: a request equal to one still in _requestedMetadata is refused, so
            // the same file is never requested twice at the same time.
            if (_requestedMetadata.Contains(metadataRequest))
            {
                CalnoDex.DebugLogWarning($"Already waiting for a request for Metadata of" +
                                                     $" \"{metadataRequest.FileName}\"..", this);
                return;
            }

            // A local match counts only when it is Imported or Transformed. No match, or a match
            // in any other state, sends a request to the owner.
            Metadata match = _allMetadata.Values.FirstOrDefault(md => metadataRequest.Equals(md));
            if (match == null ||
                (match.ImportState != MetadataImportState.Imported && match.ImportState != MetadataImportState.Transformed))
            {
                CalnoDex.DebugLog("Requesting metadata...", this);
                RequestMetadata(metadataRequest, _multiUserService.LocalConnectionId);
            }
            else
            {
                CalnoDex.DebugLog("Assigning remote file to scene file info...", this);
                AssignRemoteFileToSceneFileInfo(match, metadataRequest);
            }
        }

        /// <summary>
        /// The request is recorded before it is sent, so the reply handlers can find it. With no
        /// session, nothing is recorded or sent. The method name is passed as a string and must
        /// match RPC_SentRequestedMetadataAsync.
        /// </summary>
        private void RequestMetadata(MetadataRequest metadataRequest, int localConnectionId)
        {
            if (CanSendRPC == false)
                return;

            _requestedMetadata.Add(metadataRequest);

            byte[] metadataRequestBytes = SerializationUtility.SerializeValue(metadataRequest, DataFormat.Binary);
            _multiUserService.RemoteMethod(this, $"RPC_SentRequestedMetadataAsync", metadataRequestBytes, localConnectionId);

            Debug.Log($"[{nameof(MetadataSynchronisationManager)}] This Instance" +
                      $" '{localConnectionId}' requested Metadata for" +
                      $" \"{metadataRequest.FileName}\" from Instance" +
                      $" '{metadataRequest.OwnerId}'..");
        }

        /// <summary>
        /// Runs on every instance that receives the broadcast request, and only the instance whose
        /// connection id equals the request's OwnerId goes on. The owner finds the metadata key by
        /// request equality, announces the name to the requester, waits until the manager reports
        /// the metadata available and then sends it.
        /// </summary>
        private async Task RPC_SentRequestedMetadataAsync(byte[] metadataRequestBytes, int requestIssuerId)
        {
            MetadataRequest metadataRequest =
                SerializationUtility.DeserializeValue<MetadataRequest>(metadataRequestBytes, DataFormat.Binary);

            if (CanSendRPC == false || IsTargetRPCReceiver(metadataRequest.OwnerId) == false)
                return;

            string metadataName = _allMetadata.FirstOrDefault(x => metadataRequest.Equals(x.Value)).Key;
            if (string.IsNullOrEmpty(metadataName))
            {
                Debug.LogWarning($"[{nameof(MetadataSynchronisationManager)}] Could not find any Metadata matching the request for" +
                         $" \"{metadataRequest.FileName}.{metadataRequest.FileType}\" (of Instance '{requestIssuerId}') on the expected owner" +
                         $" '{metadataRequest.OwnerId}' (this Instance)..");
                MetadataStatusCallback(metadataRequestBytes, MetadataCallbackType.None, requestIssuerId);
                return;
            }
            else
            {
                // The found key is written into the request and serialized again, so the
                // announcement and the later data both carry the metadata name the requester
                // needs.
                metadataRequest.MetadataName = metadataName;
                metadataRequestBytes = SerializationUtility.SerializeValue(metadataRequest, DataFormat.Binary);
            }

            MetadataStatusCallback(metadataRequestBytes, MetadataCallbackType.Announcement, requestIssuerId);
            // UniTask.WaitUntil checks the condition every frame with no timeout, so the send
            // waits here for as long as HasMetadataAvailable stays false.
            await UniTask.WaitUntil(() => _metadataManager.HasMetadataAvailable(metadataName));

            // If the wait ends but the metadata is still absent, the requester gets a None
            // callback so it can drop its request.
            if (_metadataManager.HasMetadata(metadataName) == false)
            {
                Debug.LogWarning($"[{nameof(MetadataSynchronisationManager)}] No Metadata for \"{metadataName}\" available..");
                MetadataStatusCallback(metadataRequestBytes, MetadataCallbackType.None, requestIssuerId);
                return;
            }

            if (_allMetadata.TryGetValue(metadataName, out Metadata metadata))
                await SendMetadataAsync(metadata, metadataRequest, metadataRequestBytes, requestIssuerId);
            else
                Debug.LogError($"[{nameof(MetadataSynchronisationManager)}] Could not find any Metadata for \"{metadataName}\"" +
                               " but previous checks indicated existing Data..");
        }

        private void MetadataStatusCallback(byte[] metadataRequestBytes, MetadataCallbackType callbackType,
            int requestIssuerId)
        {
            if (CanSendRPC == false)
                return;

            _multiUserService.RemoteMethod(this, nameof(RPC_MetadataStatusCallback), metadataRequestBytes,
                callbackType, requestIssuerId);
        }

        /// <summary>
        /// Runs on the requester. None removes the outstanding request so the file can be requested
        /// again. Announcement records the name as pending and adds a Pending placeholder under
        /// that name, and TryAdd leaves any existing entry with that key untouched.
        /// </summary>
        private void RPC_MetadataStatusCallback(byte[] metadataRequestBytes, MetadataCallbackType callbackType,
            int requestIssuerId)
        {
            if (IsTargetRPCReceiver(requestIssuerId) == false)
                return;

            MetadataRequest metadataRequest =
                SerializationUtility.DeserializeValue<MetadataRequest>(metadataRequestBytes, DataFormat.Binary);

            // None
            if (callbackType == MetadataCallbackType.None)
            {
                if (_requestedMetadata.Contains(metadataRequest) == false)
                {
                    Debug.LogError($"[{nameof(MetadataSynchronisationManager)}] Received a callback for non " +
                                   $"existing Metadata \"{metadataRequest.FileName}\" of Instance" +
                                   $" '{metadataRequest.OwnerId}' that was not requested!");
                    return;
                }

                if (_enableVerboseLogging)
                    Debug.Log($"[{nameof(MetadataSynchronisationManager)}] Received a requested Metadata callback" +
                              $" for the File \"{metadataRequest.FileName}.{metadataRequest.FileType}\" - " +
                              $"The owner (Instance '{metadataRequest.OwnerId}') has no Metadata for" +
                              $" this File..");

                _requestedMetadata.RemoveWithConfirm(metadataRequest);
            }

            // Announcement
            if (callbackType == MetadataCallbackType.Announcement)
            {
                // An announcement must carry the name the owner filled in, because without it
                // there is no key to record as pending.
                if (metadataRequest.HasActualMetadataName == false)
                {
                    Debug.LogError($"[{nameof(MetadataSynchronisationManager)}] Received an announcement for an" +
                                   $" unidentified set of Metadata for \"{metadataRequest.FileName}\"" +
                                   $" from its owner (Instance '{metadataRequest.OwnerId}')..");
                    return;
                }

                string metadataName = metadataRequest.MetadataName;

                if (_enableVerboseLogging)
                    Debug.Log($"[{nameof(MetadataSynchronisationManager)}] Received an announcement for the" +
                              $" Metadata \"{metadataName}\" of the File" +
                              $" \"{metadataRequest.FileName}.{metadataRequest.FileType}\" " +
                              $"from its owner (Instance '{metadataRequest.OwnerId}')..");

                _pendingRemoteMetadataIds.Add(metadataName);
                _allMetadata.TryAdd(metadataName,
                    new Metadata { Name = metadataName, ImportState = MetadataImportState.Pending });
            }
        }

        /// <summary>
        /// Owner-side send. Each requester and request pair is tracked in _sendingMetadata until
        /// the requester confirms receipt. Without cached bytes, it serializes with the same steps
        /// as ConvertMetadataToBytesAsync, so the receiver decodes both kinds of payload the same
        /// way.
        /// </summary>
        private async Task SendMetadataAsync(Metadata metadata, MetadataRequest metadataRequest,
            byte[] referenceRequestBytes,
            int targetUserId)
        {
            if (CanSendRPC == false)
                return;

            MetadataResponse metadataResponse = new(targetUserId, metadataRequest);

            // A second send of the same request to the same requester is refused while the first
            // is still unconfirmed.
            if (_sendingMetadata.Contains(metadataResponse))
            {
                Debug.LogError($"[{nameof(MetadataSynchronisationManager)}] Already sending Metadata for" +
                               $" \"{metadata.Name}\" to Instance '{targetUserId}'..");
                return;
            }

            _sendingMetadata.Add(metadataResponse);

            try
            {
                byte[] serializedBytes = null;

                // With caching on, it first waits until the bytes are cached or no conversion for
                // this id is running, so it does not start a serialization that is already in
                // progress.
                if (_cacheMetadataBytes)
                {
                    // Wait until not caching in case metadata is currently being serialized
                    await UniTask.WaitUntil(() =>
                        _availableCachedMetadataBytes.ContainsKey(metadata.Id) ||
                        _cachingMetadata.Contains(metadata.Id) == false);

                    // Check if contains cached bytes
                    if (_availableCachedMetadataBytes.TryGetValue(metadata.Id, out serializedBytes))
                    {
                        if (_enableVerboseLogging)
                            Debug.Log($"[{nameof(MetadataSynchronisationManager)}] Getting Metadata" +
                                      $" \"{metadata.Name}\" from available cached bytes..");
                    }
                    else
                        Debug.LogWarning($"[{nameof(MetadataSynchronisationManager)}] Could not get any cached" +
                                         $" Data for \"{metadata.Name}\" - Starting new serialization..");
                }

                if (serializedBytes == null)
                {
                    // Serialize
                    string serializedMetadata = await _metadataManager.SerializeMetadataAsync(metadata);

                    // Convert to bytes
                    MetadataSaveData metadataSaveData = new(serializedMetadata);
                    serializedBytes =
                        await Task.Run(() =>
                            SerializationUtility.SerializeValue(metadataSaveData, DataFormat.Binary));

                    // Compress
                    if (_compressMetadataBytes)
                        serializedBytes = await GzipCompressionHelper.CompressBytesAsync(serializedBytes,
                            _enableVerboseLogging);
                }

                // An empty payload is turned into an exception, so the catch block logs it and
                // removes the tracking entry.
                if (serializedBytes != null && serializedBytes.Length == 0)
                    throw new ArgumentNullException($"[{nameof(MetadataSynchronisationManager)}] No valid serialized" +
                                                    $" Data could be processed for Metadata" +
                                                    $" \"{metadata.Name}\"..");

                // Send pending remote method
                _multiUserService.RemoteMethod(this, nameof(RPC_ReceiveMetadataAsync), serializedBytes,
                    referenceRequestBytes, targetUserId);
            }
            catch (Exception e)
            {
                Debug.LogError($"[{nameof(MetadataSynchronisationManager)}] Failed to send Metadata" +
                               $" \"{metadata.Name}\" remotely:\n{e}");

                // After a failure the response is no longer tracked, so a later request from the
                // same requester can be sent again.
                if (_sendingMetadata.Contains(metadataResponse))
                    _sendingMetadata.Remove(metadataResponse);
            }
        }

        /// <summary>
        /// Requester-side receive. The confirmation goes to the owner before decompression, so the
        /// owner's sending entry clears even if decoding fails here afterwards. Decompression
        /// follows this instance's own _compressMetadataBytes, so both ends need the same setting.
        /// </summary>
        private async Task RPC_ReceiveMetadataAsync(byte[] serializedData, byte[] referenceRequestBytes,
            int requestIssuerId)
        {
            if (IsTargetRPCReceiver(requestIssuerId) == false)
                return;

            MetadataRequest referenceRequest =
                SerializationUtility.DeserializeValue<MetadataRequest>(referenceRequestBytes, DataFormat.Binary);

            // Set import state, if available
            if (_allMetadata.TryGetValue(referenceRequest.FileName, out Metadata existingMetadata) &&
                existingMetadata.ImportState == MetadataImportState.Pending)
            {
                _allMetadata[referenceRequest.FileName].ImportState = MetadataImportState.Receiving;
            }

            SendMetadataReceivedCallback(new MetadataResponse(requestIssuerId, referenceRequest));

            // Decompress
            if (_compressMetadataBytes)
                serializedData = await GzipCompressionHelper.DecompressBytesAsync(serializedData,
                    _enableVerboseLogging);

            // Get deserialized save data
            MetadataSaveData remoteSaveData =
                SerializationUtility.DeserializeValue<MetadataSaveData>(serializedData, DataFormat.Binary);

            // Store
            IEnumerable<Metadata> deserializedMetadata =
                await _metadataManager.DeserializeRemoteMetadataSaveDataAsync(remoteSaveData);

            // Extract, store and match
            foreach (Metadata metadata in deserializedMetadata)
            {
                string metadataName = metadata.Name;

                // Each deserialized item must have been announced, and unannounced names are
                // skipped without being assigned. An accepted name moves from the pending list to
                // the received list, and the matching request is removed from _requestedMetadata.
                if (_pendingRemoteMetadataIds.Contains(metadataName) == false)
                {
                    Debug.LogWarning($"[{nameof(MetadataSynchronisationManager)}] Received Metadata" +
                                     $" (\"{metadataName}\") that was not expected..");
                    continue;
                }
                else
                {
                    _receivedRemoteMetadataIds.Add(metadataName);
                    _pendingRemoteMetadataIds.RemoveWithConfirm(metadataName);

                    MetadataRequest metadataRequest =
                        _requestedMetadata.FirstOrDefault(x => x.Equals(referenceRequest));

                    if (_requestedMetadata.Contains(metadataRequest))
                        _requestedMetadata.Remove(metadataRequest);
                }

                if (_enableVerboseLogging)
                    Debug.Log($"[{nameof(MetadataSynchronisationManager)}] Received expected Metadata" +
                              $" (\"{metadataName}\"..");

                AssignRemoteFileToSceneFileInfo(metadata, referenceRequest);
            }
        }

        /// <summary>
        /// Tries to attach the metadata to matching scene files right away. If the manager cannot
        /// match it, the metadata is queued so the scene files can be determined later.
        /// </summary>
        private void AssignRemoteFileToSceneFileInfo(Metadata metadata, MetadataRequest referenceRequest)
        {
            if (_metadataManager.TryMatchRemoteMetadataToSceneFiles(metadata, referenceRequest) == false)
            {
                _metadataManager.QueueRemoteMetadataForSceneFileDetermination(metadata, referenceRequest);
            }
        }

        /// <summary>
        /// The confirmation is addressed to the owner id carried in the request. The method name
        /// string must match RPC_ReceiveMetadataSentCallback.
        /// </summary>
        private void SendMetadataReceivedCallback(MetadataResponse metadataResponse)
        {
            if (CanSendRPC == false)
                return;

            byte[] metadataResponseBytes = SerializationUtility.SerializeValue(metadataResponse, DataFormat.Binary);
            _multiUserService.RemoteMethod(this, "RPC_ReceiveMetadataSentCallback", metadataResponseBytes,
                metadataResponse.MetadataRequest.OwnerId);
        }

        /// <summary>
        /// Runs on the owner and removes the confirmed response from _sendingMetadata. This depends
        /// on the deserialized response being equal to the copy stored when the send started.
        /// </summary>
        private void RPC_ReceiveMetadataSentCallback(byte[] metadataResponseBytes, int metadataOwnerId)
        {
            if (IsTargetRPCReceiver(metadataOwnerId) == false)
                return;

            MetadataResponse remoteResponse =
                SerializationUtility.DeserializeValue<MetadataResponse>(metadataResponseBytes, DataFormat.Binary);

            if (_sendingMetadata.Contains(remoteResponse))
            {
                _sendingMetadata.Remove(remoteResponse);

                if (_enableVerboseLogging)
                    CalnoDex.DebugLog($"Received a callback for received Metadata" +
                                                  $" \"{remoteResponse.MetadataRequest.MetadataName}\"" +
                                                  $" from Instance ('{remoteResponse.RequesterId}')..", this);
            }
            else
            {
                Debug.LogError($"[{nameof(MetadataSynchronisationManager)}] Received a callback for received" +
                               $" Metadata \"{remoteResponse.MetadataRequest.MetadataName}\"" +
                               $" that is not listed as sent from this Instance" +
                               $" ('{metadataOwnerId}')..");
            }
        }

        #endregion // Request & Receive Functions


        #region General Functions

        /// <summary>
        /// Resets the per-session state. Cached bytes and in-progress ids are cleared only when
        /// configured, so by default the cache carries over into the next session. Remote metadata
        /// is deleted from the manager after the pending lists are cleared.
        /// </summary>
        private void DisposeMultiUserData()
        {
            _isCachingInitialMetadataBytes = false;

            if (_disposeCachedDataAfterMultiUserSession)
            {
                _availableCachedMetadataBytes.Clear();
                _cachingMetadata.Clear();
            }

            _requestedMetadata.Clear();
            _sendingMetadata.Clear();

            _metadataManager.ClearPendingRemoteMetadata();
            _pendingRemoteMetadataIds.Clear();

            RemoveRemoteMetadata();
        }

        private void RemoveRemoteMetadata()
        {
            if (_receivedRemoteMetadataIds.Count == 0)
                return;

            // The matching pairs are copied with ToList first, so the deletions through the
            // manager do not happen while the live dictionary is being enumerated.
            foreach (KeyValuePair<string, Metadata> item in _allMetadata.Where(kvp =>
                         _receivedRemoteMetadataIds.Contains(kvp.Key)).ToList())
            {
                _metadataManager.DeleteRemoteMetadata(item.Key);
            }
            _receivedRemoteMetadataIds.Clear();
        }

        #endregion // General Functions
    }
}
