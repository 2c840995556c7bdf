/*
 * Keeps one SceneFileInfo per scene model, whether it was imported here or announced by another
 * connection, and indexes it by container, by local import id, by owner connection and by shared
 * remote data. One lock guards all state. Public methods that change it update the indexes
 * together, and most of them end by raising ModelsChanged with the GetNotFailedModels list while
 * still holding the lock. A remote model is first announced without a container and is linked into
 * the container and import id maps once its container arrives. UpdateDisconnected drops announced
 * remote models and the owner and shared-content maps but keeps local models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.FileSharing;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    internal class ModelRegistry
    {
        /// <summary>
        /// Handlers get a new list on each raise and run inside the lock. A handler that calls back
        /// into this registry on the same thread re-enters the lock, while other threads wait.
        /// </summary>
        public event Action<List<SceneFileInfo>> ModelsChanged;

        /// <summary>
        /// Returns imports initiated by a localConnection.
        /// </summary>
        public IReadOnlyList<SceneFileInfo> GetLocalModels()
        {
            lock (_lock) {
                // ToArray copies under the lock, so the caller's snapshot doesn't change with
                // later adds or removes.
                return _localModels.ToArray();
            }
        }

        public IReadOnlyList<SceneFileInfo> GetRemoteModels()
        {
            lock (_lock) {
                return _remoteModels.ToArray();
            }
        }

        /// <summary>
        /// Finds only models imported on this side; TryGetModelsByLocalImportId also finds remote
        /// models whose container has arrived.
        /// </summary>
        public bool TryGetLocalModelsByImportId(int localImportId, out SceneFileInfo sceneFileInfo)
        {
            lock (_lock) {
                return _localModelsByImportId.TryGetValue(localImportId, out sceneFileInfo);
            }
        }

        public bool TryGetModelsByLocalImportId(int localImportId, out SceneFileInfo info)
        {
            lock (_lock) {
                return _allModelsByLocalImportId.TryGetValue(localImportId, out info);
            }
        }

        public void UpdateDisconnected()
        {
            lock (_lock) {
                // Remote models also lose their container and import id entries, through
                // RemoveLocalDataEntries.
                foreach (var remoteModel in _remoteModels) {
                    _allModels.Remove(remoteModel);
                    RemoveLocalDataEntries(remoteModel);
                }

                _remoteModels.Clear();
                // This also forgets the local connection ids, so HandleConnected must run again
                // before local models can be reached by owner.
                _localConnectionIds.Clear();
                // Clearing the dictionary only drops its entries; the local set and dictionary it
                // pointed at keep their contents.
                _modelsByOwner.Clear();
                _modelsByOwnerAndImportId.Clear();
                _sharedContentContainerMap.Clear();

                var validModels = GetNotFailedModels();
                OnSceneFilesChanged(validModels);
            }
        }

        public void HandleConnected(int localConnectionId)
        {
            lock (_lock) {
                _localConnectionIds.Add(localConnectionId);
                // The owner maps get the very same local set and dictionary, not copies, so later
                // local adds and removes also show up under this connection id.
                _modelsByOwner[localConnectionId] = _localModels;
                _modelsByOwnerAndImportId[localConnectionId] = _localModelsByImportId;
            }
        }

        /// <summary>
        /// Adds locally available <see cref="SceneFileContainer"/>.
        /// </summary>
        public SceneFileInfo AddLocalFile(SceneFileContainer sceneFileContainer, RemoteModelData remoteModelData = null)
        {
            SceneFileInfo info;
            lock (_lock) {
                // Without remote data this registers a new local import. A container that is
                // already known returns its info at once and raises no event.
                if (remoteModelData == null) {
                    if (_modelContainerMap.TryGetValue(sceneFileContainer, out info)) {
                        return info;
                    }

                    info = new SceneFileInfo(sceneFileContainer);
                    _allModels.Add(info);
                    _modelContainerMap[sceneFileContainer] = info;

                    _localModels.Add(info);
                    _localModelsByImportId[sceneFileContainer.ImportID] = info;
                }
                else {
                    // With remote data the container must already be registered, or the indexer
                    // throws KeyNotFoundException. The existing info gains the remote data and
                    // becomes findable by it.
                    info = _modelContainerMap[sceneFileContainer];
                    info.AddRemoteModelData(remoteModelData);
                    _sharedContentContainerMap[remoteModelData] = info;
                }

                // Set on both paths, and overwritten by any later container with the same
                // ImportID.
                _allModelsByLocalImportId[sceneFileContainer.ImportID] = info;

                var validModels = GetNotFailedModels();
                OnSceneFilesChanged(validModels);
            }

            return info;
        }


        public void RemoveSceneFileContainer(SceneFileInfo info)
        {
            lock (_lock) {
                // The map entry is removed while the info still holds its container, before
                // SetSceneFileContainer(null) runs. The info itself stays in every model set and
                // import id map.
                if (info.HasLocalData && _modelContainerMap.ContainsKey(info.LocalModelData)) {
                    _modelContainerMap.Remove(info.LocalModelData);
                }

                info.SetSceneFileContainer(null);

                var validModels = GetNotFailedModels();
                OnSceneFilesChanged(validModels);
            }
        }

        public void RemoveModel(SceneFileInfo model)
        {
            lock (_lock) {
                if (_allModels.Contains(model)) {
                    _allModels.Remove(model);
                }

                // IsLocalImport decides whether the local or the remote index is cleaned;
                // container and import id entries are cleared either way.
                if (model.IsLocalImport) {
                    RemoveLocalModel(model);
                }
                else {
                    RemoveRemoteModel(model);
                }

                RemoveLocalDataEntries(model);

                if (model.IsRemoteModel) {
                    if (_sharedContentContainerMap.ContainsKey(model.RemoteModelData)) {
                        _sharedContentContainerMap.Remove(model.RemoteModelData);
                    }

                    if (_modelsByOwnerAndImportId.TryGetValue(model.RemoteModelData.Owner,
                            out var modelsByImportId) && modelsByImportId.ContainsKey(model.RemoteModelData.ImportId)) {
                        modelsByImportId.Remove(model.RemoteModelData.ImportId);
                    }
                }

                var validModels = GetNotFailedModels();
                OnSceneFilesChanged(validModels);
            }
        }

        /// <summary>
        /// Drops the container entry of a model with local data, and its ImportID entry while that
        /// still points at this model (a later container with the same ImportID keeps its entry).
        /// </summary>
        private void RemoveLocalDataEntries(SceneFileInfo model)
        {
            if (model.HasLocalData) {
                _modelContainerMap.Remove(model.LocalModelData);
                if (_allModelsByLocalImportId.TryGetValue(model.LocalModelData.ImportID, out var registeredInfo) &&
                    registeredInfo == model) {
                    _allModelsByLocalImportId.Remove(model.LocalModelData.ImportID);
                }
            }
        }

        private void RemoveLocalModel(SceneFileInfo model)
        {
            if (_localModels.Contains(model)) {
                _localModels.Remove(model);
            }

            // Reads the container's ImportID, so a local import must still hold its container when
            // it is removed.
            var localImportId = model.LocalModelData.ImportID;
            if (_localModelsByImportId.ContainsKey(localImportId)) {
                _localModelsByImportId.Remove(localImportId);
            }
        }

        private void RemoveRemoteModel(SceneFileInfo model)
        {
            if (_remoteModels.Contains(model)) {
                _remoteModels.Remove(model);
            }

            // Needs RemoteModelData for the owner; an unknown owner leaves the per-owner sets
            // untouched.
            if (_modelsByOwner.TryGetValue(model.RemoteModelData.Owner, out var modelsByOwner) &&
                modelsByOwner.Contains(model)) {
                modelsByOwner.Remove(model);
            }
        }

        /// <summary>
        /// Adds remotely available <see cref="SceneFileContainer"/>.
        /// </summary>
        public void AddRemoteModel(RemoteModelData remoteModelData, SceneFileContainer sceneFileContainer,
            bool invokeChangedEvent = true)
        {
            lock (_lock) {
                // A null container announces a remote model. A second announcement for the same
                // remote data only logs a warning and raises no event.
                if (sceneFileContainer == null) {
                    if (_sharedContentContainerMap.TryGetValue(remoteModelData, out var existingInfo)) {
                        Debug.LogWarning("Remote file already available.");
                        return;
                    }

                    var info = new SceneFileInfo(remoteModelData);
                    AddRemoteFileForEmptyContainer(remoteModelData, info);
                }
                else {
                    // A non-null container means the file has arrived for an announced model. The
                    // remote data must already be mapped, or the indexer throws
                    // KeyNotFoundException.
                    var info = _sharedContentContainerMap[remoteModelData];
                    info.SetSceneFileContainer(sceneFileContainer);

                    // Linking the container here lets TryGetModelsByLocalImportId and
                    // GetAllSceneFileContainers find remote models too.
                    _modelContainerMap[sceneFileContainer] = info;
                    _allModelsByLocalImportId[sceneFileContainer.ImportID] = info;
                }

                // AddRemoteModels passes false and raises the event once, after its whole batch.
                if (invokeChangedEvent) {
                    var validModels = GetNotFailedModels();
                    OnSceneFilesChanged(validModels);
                }
            }
        }

        private void AddRemoteFileForEmptyContainer(RemoteModelData remoteModelData, SceneFileInfo info)
        {
            _allModels.Add(info);
            _remoteModels.Add(info);
            _sharedContentContainerMap.Add(remoteModelData, info);

            // An owner seen for the first time gets an empty set and an empty import id
            // dictionary, and its id joins _localConnectionIds, which therefore also holds remote
            // owners.
            if (!_localConnectionIds.Contains(remoteModelData.Owner)) {
                _localConnectionIds.Add(remoteModelData.Owner);
                _modelsByOwner.Add(remoteModelData.Owner, new HashSet<SceneFileInfo>());
                _modelsByOwnerAndImportId.Add(remoteModelData.Owner, new Dictionary<int, SceneFileInfo>());
            }

            _modelsByOwner[remoteModelData.Owner].Add(info);
            // Dictionary.Add throws ArgumentException if this owner already has a model with the
            // same import id.
            _modelsByOwnerAndImportId[remoteModelData.Owner].Add(remoteModelData.ImportId, info);
        }

        public bool TryGetModelBySharedContentContainer(RemoteModelData remoteModelData, out SceneFileInfo info)
        {
            lock (_lock) {
                return _sharedContentContainerMap.TryGetValue(remoteModelData, out info);
            }
        }

        public List<SceneFileInfo> GetNotFailedModels()
        {
            lock (_lock) {
                // Also called from inside other locked methods. The lock is re-entrant on one
                // thread, so this doesn't deadlock.
                List<SceneFileInfo> validModels = new List<SceneFileInfo>();
                foreach (var model in _allModels) {
                    // A local model counts only if its import neither failed nor was cancelled and
                    // its file name isn't exactly handsnapshot.peldevik (ordinal, case-sensitive).
                    // Remote-only models count whatever their state. A model with neither kind of
                    // data is left out.
                    if (model.HasLocalData)
                    {
                        var importArgs = model.LocalModelData.ImportArgs;
                        if (importArgs.State != CustomImportState.Failed &&
                            importArgs.State != CustomImportState.Canceled &&
                            importArgs.File.FileName != "handsnapshot.peldevik")
                        {
                            validModels.Add(model);
                        }
                    }
                    else if(model.IsRemoteModel)
                    {
                        validModels.Add(model);
                    }
                }

                return validModels;
            }
        }

        public void AddRemoteModels(RemoteModelData[] remoteModels)
        {
            // Nested calls re-enter the same lock on this thread. Each AddLocalFile call raises
            // ModelsChanged itself, and one more raise follows the loop.
            lock (_lock) {
                foreach (var remoteModel in remoteModels) {
                    if (remoteModel.IsSelfOwner) {
                        // A self-owned entry needs a matching local import; without one it is
                        // skipped with a warning.
                        if (!TryGetLocalModelsByImportId(remoteModel.ImportId, out var info)) {
                            Debug.LogWarning($"No own SceneFileContainer found for {remoteModel.ImportId}");
                            continue;
                        }

                        AddLocalFile(info.LocalModelData, remoteModel);
                    }
                    else {
                        SceneFileContainer container = null;

                        // A remote model whose info already holds a container is passed that
                        // container and relinked. A model announced earlier but still without a
                        // container passes null and hits the duplicate warning.
                        if (_sharedContentContainerMap.TryGetValue(remoteModel, out var info)) {
                            container = info.LocalModelData;
                        }

                        AddRemoteModel(remoteModel, container, false);
                    }
                }

                var validModels = GetNotFailedModels();
                OnSceneFilesChanged(validModels);
            }
        }

        private void OnSceneFilesChanged(List<SceneFileInfo> sceneFiles)
        {
            ModelsChanged?.Invoke(sceneFiles);
        }

        public void RemoveSharedContentFromSceneFileInfo(SceneFileInfo oldSceneFileInfo)
        {
            // Requires LocalModelData. The copy is a new dictionary key, so AddLocalFile registers
            // it as a fresh import instead of returning the old info.
            var sceneFileContainer = oldSceneFileInfo.LocalModelData;
            var newSceneFileContainer = new SceneFileContainer(sceneFileContainer.ImportArgs)
            {
                Roots = sceneFileContainer.Roots,
                OriginalStates = sceneFileContainer.OriginalStates,
                CurrentState = sceneFileContainer.CurrentState,
                Progress = sceneFileContainer.Progress,
            };

            // The two calls take the lock separately, so other threads may see the model missing
            // between them, and ModelsChanged fires twice.
            RemoveModel(oldSceneFileInfo);
            AddLocalFile(newSceneFileContainer);
        }

        public IReadOnlyList<SceneFileContainer> GetAllSceneFileContainers()
        {
            lock (_lock) {
                return _modelContainerMap.Keys.ToArray();
            }
        }

        public bool HasLocalModels()
        {
            lock (_lock) {
                return _localModels.Count > 0;
            }
        }

        private readonly object _lock = new object();

        private readonly HashSet<SceneFileInfo> _allModels = new HashSet<SceneFileInfo>();
        /// <summary>
        /// Maps import id to info for every model holding a container, local or remote; a later
        /// container with the same id overwrites the entry.
        /// </summary>
        private readonly Dictionary<int, SceneFileInfo> _allModelsByLocalImportId = new Dictionary<int, SceneFileInfo>();

        private readonly HashSet<SceneFileInfo> _localModels = new HashSet<SceneFileInfo>();
        private readonly Dictionary<int, SceneFileInfo> _localModelsByImportId = new Dictionary<int, SceneFileInfo>();

        private readonly HashSet<int> _localConnectionIds = new HashSet<int>();
        private readonly Dictionary<SceneFileContainer, SceneFileInfo> _modelContainerMap =
            new Dictionary<SceneFileContainer, SceneFileInfo>();

        /// <summary>
        /// The local connection's entry is _localModels itself, assigned by HandleConnected.
        /// </summary>
        private readonly Dictionary<int, HashSet<SceneFileInfo>> _modelsByOwner = new Dictionary<int, HashSet<SceneFileInfo>>();

        private readonly Dictionary<int, Dictionary<int, SceneFileInfo>> _modelsByOwnerAndImportId =
            new Dictionary<int, Dictionary<int, SceneFileInfo>>();

        private readonly HashSet<SceneFileInfo> _remoteModels = new HashSet<SceneFileInfo>();
        /// <summary>
        /// Keyed by RemoteModelData, so that type's equality decides whether two announcements are
        /// the same model.
        /// </summary>
        private readonly Dictionary<RemoteModelData, SceneFileInfo> _sharedContentContainerMap =
            new Dictionary<RemoteModelData, SceneFileInfo>();
    }
}
