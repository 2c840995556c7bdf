/*
 * Holds the active scene and a registry of imported models, and relays scene, model and import
 * events to listeners. Initialize resolves the folder paths, builds a fresh scene and subscribes
 * to the model registry, whose changes are forwarded as SceneFilesChanged. After
 * RegisterGeneralImportServiceEvents, the import service callbacks look up each model by import id
 * and mark it Processing. On completion they record its root transforms and mesh usage, then
 * republish the list of not failed or canceled models. Most On* methods only raise their event, so
 * other components notify through this class, and local and shared remote models are added, looked
 * up and removed through one registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.Services.FileIOService;
using CalriNia.Services.MultiUser.FileSharing;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Plain class with Zenject field injection, so the [Inject] members stay null until the
    /// container has injected this instance.
    /// </summary>
    public class SceneObjectRegistry
    {
        public event Action SceneItemChanged;
        public event Action<AresModel> ModelAdded;
        public event Action SceneLoaded;
        public event Action SpaceReset; 
        public event Action<AresSpace> EmptySpaceCreated;
        public event Action<List<MenuData>> MenusLoaded;
        public event EventHandler<SceneFileInfo> BeforeModelDeleted;
        public event EventHandler<SceneFileInfo> AfterModelDeleted; 
        public event EventHandler<IReadOnlyList<SceneFileInfo>> SceneFilesChanged;
        /// <summary>
        /// Unlike the members above, this and the next are public delegate fields rather than
        /// events, so outside code can assign or invoke them directly.
        /// </summary>
        public EventHandler<int> ModelDeletedFromLoadingCube;
        public EventHandler<int> ImportProcessObjectDeleted;
        
        public const string SCENE_FILE_EXTENSION = ".hls";

        [Inject] private SerializationDataManager _serializationData;
        [Inject] private AresSceneBuilder _sceneBuilder;
        [Inject] private readonly SceneManagementMediator _sceneManagementMediator;

        private AresScene _activeScene;
        private CADImportProgressHandler _progressHandler;

        public AresSceneBuilder SceneBuilder => _sceneBuilder;
        public SceneManagementMediator SceneManager => _sceneManagementMediator;
        /// <summary>
        /// Resolved through the mediator on each access, so the import service must be reachable
        /// from the mediator whenever events are registered or deregistered.
        /// </summary>
        private SceneManagementServices _sceneManagementServices => _sceneManagementMediator.Services;
        private ICalriNiaGeneralImportService _generalImportService => _sceneManagementServices.GeneralImportService;
        public MeasurementManager MeasurementManager => _sceneManagementMediator.MeasurementManager;
        public AnnotationManager AnnotationManager => _sceneManagementMediator.AnnotationManager;
        public SerializationDataManager SerializationData => _serializationData;

        public AresScene ActiveScene => _activeScene;
        /// <summary>
        /// Reads through _activeScene, so accessing it before Initialize or CreateNewScene has set
        /// a scene throws a NullReferenceException.
        /// </summary>
        public AresSpace ActiveSpace => _activeScene.ActiveSpace;
        public Transform AppWorldTransform => _sceneManagementMediator.AppWorldTransform;

        private readonly ModelRegistry _modelRegistry = new();
        /// <summary>
        /// Per shared Mesh, the number of MeshFilters found under completed imports' roots; this
        /// class only increments it and exposes it through UsedMeshCount.
        /// </summary>
        private readonly Dictionary<Mesh, int> _usedMeshCount = new();

        public Dictionary<Mesh, int> UsedMeshCount => _usedMeshCount;

        public string CadDemoDirectoryPath { get; private set; }
        public string CadStartDirectoryPath { get; private set; }
        public string SceneDirectoryPath { get; private set; }
        /// <summary>
        /// Public flag that ResetScene clears; nothing in this class sets it.
        /// </summary>
        public bool HasObjectDisabledFromLoadingFile = false;

        /// <summary>
        /// Each call adds another ModelsChanged subscription, so a second call makes every registry
        /// change raise SceneFilesChanged twice.
        /// </summary>
        public void Initialize()
        {
            InitializeFolders();

            CreateNewScene();
            _modelRegistry.ModelsChanged += ModelRegistry_ModelsChanged;
        }

        private void InitializeFolders()
        {
            CadDemoDirectoryPath = Application.streamingAssetsPath;
            CadStartDirectoryPath = new CalriNiaDirectory(@"root\knownfolders\3d objects\", true, false).FullSystemPath;
            var baseDirectoryPath =
                new CalriNiaDirectory(@"root\knownfolders\3d objects\Calrinia Space\", true, false).FullSystemPath;
            // Saved spaces go into a "Saved Spaces" subfolder of the Calrinia Space folder, which
            // sits under the same known 3D objects folder as CadStartDirectoryPath.
            SceneDirectoryPath = Path.Combine(baseDirectoryPath, "Saved Spaces");
        }

        public void CreateNewScene()
        {
            _activeScene = _sceneBuilder.CreateAresScene();
            // Updated before SceneItemChanged is raised, so handlers that read SerializationData
            // already see the new scene.
            _serializationData.UpdateScene(_activeScene);
            OnSerializationItemChanged();
        }

        public void ResetScene()
        {
            // SpaceReset fires before the scene is reset, so its handlers still see the scene's
            // contents; with a null scene only the reset itself is skipped.
            OnSpaceReset();
            if (_activeScene != null)
            {
                _activeScene.Reset();
            }

            HasObjectDisabledFromLoadingFile = false;
        }
        private void OnSpaceReset()
        {
            SpaceReset?.Invoke();
        }

        public void OnEmptySceneCreated(AresSpace aresSpace)
        {
            EmptySpaceCreated?.Invoke(aresSpace);
        }

        public void OnSceneLoaded()
        {
            SceneLoaded?.Invoke();
        }
    
    
        #region ModelRegistry
        private void ModelRegistry_ModelsChanged(List<SceneFileInfo> models)
        {
            // Forwards the registry's own list unchanged, whereas UpdateModelChanges publishes the
            // filtered list from GetAllNotFailedOrCanceledSceneFiles.
            OnModelsChanged(models);
        }

        public void UpdateModelChanges()
        {
            var notFailedContainers = GetAllNotFailedOrCanceledSceneFiles();
            OnModelsChanged(notFailedContainers);
        }

        private void OnModelsChanged(List<SceneFileInfo> models)
        {
            SceneFilesChanged?.Invoke(this, models);
        }
        #endregion


        public void UpdateSpaceName(string newSpaceName)
        {
            SerializationData.ActiveSceneItem.UpdateSpaceName(newSpaceName);
            OnSerializationItemChanged();
        }
        public void OnSerializationItemChanged()
        {
            SceneItemChanged?.Invoke();
        }

        public void OnModelAdded(AresModel model)
        {
            ModelAdded?.Invoke(model);
        }

        public void OnMenusLoaded(List<MenuData> loadedMenus)
        {
            MenusLoaded?.Invoke(loadedMenus);
        }

        /// <summary>
        /// Each call subscribes the new handler without unsubscribing a previous one, so an earlier
        /// handler keeps calling ProgressHandler_ImportProgress, which then acts on whichever
        /// handler was set last.
        /// </summary>
        public void InitializeProgressHandler(CADImportProgressHandler progressHandler)
        {
            _progressHandler = progressHandler;
            _progressHandler.OnImportProgressFeedbackCreated += ProgressHandler_ImportProgress;
        }

        #region Callbacks

        /// <summary>
        /// Subscriptions are not guarded, so two calls without DeregisterGeneralImportServiceEvents
        /// in between deliver every import event twice; each deregistering call removes one
        /// subscription.
        /// </summary>
        public void RegisterGeneralImportServiceEvents()
        {
            _generalImportService.ImportStarted += GeneralImportService_GeneralImportStarted;
            _generalImportService.ImportProgress += GeneralImportService_GeneralImportProgress;
            _generalImportService.ImportCompletedSuccessfully += GeneralImportService_ImportCompleted;
            _generalImportService.ImportFailed += GeneralImportService_GeneralImportFailed;
            _generalImportService.ImportCanceled += GeneralImportService_GeneralImportCanceled;
        }

        public void DeregisterGeneralImportServiceEvents()
        {
            _generalImportService.ImportStarted -= GeneralImportService_GeneralImportStarted;
            _generalImportService.ImportProgress -= GeneralImportService_GeneralImportProgress;
            _generalImportService.ImportCompletedSuccessfully -= GeneralImportService_ImportCompleted;
            _generalImportService.ImportFailed -= GeneralImportService_GeneralImportFailed;
            _generalImportService.ImportCanceled -= GeneralImportService_GeneralImportCanceled;
        }

        /// <summary>
        /// An unknown import id is logged and dropped without a notification; otherwise the model
        /// is marked Processing, a remote model gets its progress set, and listeners receive the
        /// refreshed list.
        /// </summary>
        private void GeneralImportService_GeneralImportStarted(object sender, FileImportEventArgs args)
        {
            var importID = args.ImportId;
            if (!_modelRegistry.TryGetModelsByLocalImportId(importID, out var sceneFileInfo))
            {
                Debug.LogError($"Import start exception, scene file info could not be found: {args.File.FullSystemPath}, ImportId= {importID}");
                return;
            }
            sceneFileInfo.LocalModelData.CurrentState = ContainerState.Processing;

            if (sceneFileInfo.IsRemoteModel)
            {
                sceneFileInfo.RemoteModelData.SetProgress(1f);
            }
            UpdateModelChanges();
        }

        /// <summary>
        /// Applies a saved transform from the active space's model item with the same import id to
        /// the progress handler through SetManuallyTransformToCube.
        /// </summary>
        private void ProgressHandler_ImportProgress(object sender, CADImportProgressContainer container)
        {
            var importID = container.Arguments.ImportId;
            var spaceItems = SerializationData.ActiveSceneItem.GetSpaceItemCollection();

            // Returns quietly when the active space has no model items or none matches the import
            // id, leaving the progress handler untouched.
            if (!spaceItems.HasModelItems()) return;

            var modelDataItem = spaceItems.GetModelItems()
                .Where(item => item.ImportId == importID)
                .ToList()
                .FirstOrDefault();

            if (modelDataItem == null) return;
            // Only transform changes with index 0 count; if two such entries exist, the break
            // below applies just the first one in list order.
            var transformDataItems = modelDataItem.GetTransformChanges()
                .Where(data => data.GetTransformIndex() == 0)
                .ToList();

            foreach (var transform in transformDataItems)
            {
                var transformInfo = transform.GetTransformInfo();
                _progressHandler.SetManuallyTransformToCube(importID, transformInfo);
                break;
            }
        }

        /// <summary>
        /// Unlike the start handler, this ignores an unknown import id without logging, and no
        /// SceneFilesChanged notification follows the state change.
        /// </summary>
        private void GeneralImportService_GeneralImportProgress(object sender, FileImportEventArgs args)
        {
            if (!_modelRegistry.TryGetModelsByLocalImportId(args.ImportId, out var sceneFileInfo))
            {
                return;
            }
            sceneFileInfo.LocalModelData.CurrentState = ContainerState.Processing;
        }
    
        private void GeneralImportService_ImportCompleted(object sender, FileImportEventArgs args)
        {
            CalnoDex.DebugLog("Import completed successfully", this);
            if (!_modelRegistry.TryGetModelsByLocalImportId(args.ImportId, out var sceneFileInfo))
            {
                CalnoDex.DebugLogError("Import done exception, scene file container could not be found: " + args.File.FullSystemPath + ", ImportId= " + args.ImportId, this);
                return;
            }

            // Runs before UpdateModelChanges, so listeners told of the completion already see the
            // model's Roots set and its meshes counted.
            UpdateUsedMeshCount(args, sceneFileInfo);

            UpdateModelChanges();
        }

        private void UpdateUsedMeshCount(FileImportEventArgs args, SceneFileInfo sceneFileInfo)
        {
            var sceneFileContainer = sceneFileInfo.LocalModelData;
            // Replaces any previous Roots with the transforms of the import's root GameObjects.
            sceneFileContainer.Roots = args.RootGameObjects.Select(rootGameObject => rootGameObject.transform).ToList();

            // Counts every MeshFilter under each root, inactive ones included; for example, a mesh
            // shared by three filters across two roots rises by 3.
            foreach (var root in sceneFileContainer.Roots)
            foreach (var meshFilter in root.GetComponentsInChildren<MeshFilter>(true))
            {
                var mesh = meshFilter.sharedMesh;
                // A filter without a shared mesh is logged and skipped, so it never enters the
                // dictionary.
                if (mesh == null)
                {
                    CalnoDex.DebugLogError($"MeshFilter has no shared Mesh! {meshFilter.gameObject}", this);
                    continue;
                }

                // A new mesh starts at 0, so the increment below gives it 1 the first time it is
                // seen.
                if (!_usedMeshCount.ContainsKey(mesh))
                    _usedMeshCount[mesh] = 0;

                _usedMeshCount[mesh]++;
            }
        }

        /// <summary>
        /// A canceled or failed import only republishes the filtered model list; this class changes
        /// no state for it.
        /// </summary>
        private void GeneralImportService_GeneralImportCanceled(object sender, FileImportEventArgs args)
        {
            UpdateModelChanges();
        }

        private void GeneralImportService_GeneralImportFailed(object sender, FileImportEventArgs args)
        {
            UpdateModelChanges();
        }
        #endregion
        
        public bool TryGetLocalModelByImportId(int localImportID, out SceneFileInfo sceneFileInfo)
        {
            return _modelRegistry.TryGetLocalModelsByImportId(localImportID, out sceneFileInfo);
        }

        
        public List<SceneFileInfo> GetAllNotFailedOrCanceledSceneFiles()
        {
            return _modelRegistry.GetNotFailedModels();
        }

        /// <summary>
        /// Filters on the info's own CurrentState, while GetFinishedLocalModels checks
        /// LocalModelData.CurrentState of local entries.
        /// </summary>
        public List<SceneFileInfo> GetConfirmedFiles()
        {
            return GetAllNotFailedOrCanceledSceneFiles().Where(f => f.CurrentState == ContainerState.Finished).ToList();
        }

        public List<SceneFileInfo> GetRemoteOnlyFiles()
        {
            // Keeps entries that are not local imports yet report local data.
            return GetAllNotFailedOrCanceledSceneFiles().Where(info => !info.IsLocalImport && info.HasLocalData).ToList();
        }

        public IReadOnlyList<SceneFileInfo> GetLocalSceneFiles()
        {
            return _modelRegistry.GetLocalModels();
        }

        public IReadOnlyList<SceneFileInfo> GetRemoteSceneFiles()
        {
            return _modelRegistry.GetRemoteModels();
        }

        #region SessionPrepare Interface

        public void OnConnectedToSession(int localConnectionId)
        {
            CalnoDex.DebugLog($"Preparing model registry for connection id: {localConnectionId}",
                this);
            _modelRegistry.HandleConnected(localConnectionId);
        }
        
        public void UpdateDisconnectedFromSession()
        {
            _modelRegistry.UpdateDisconnected();
        }
        #endregion

        
        /// <summary>
        /// Only raises ModelDeletedFromLoadingCube, with this registry as sender and the import id
        /// as argument; the registry itself is not changed.
        /// </summary>
        public void OnModelDeletedFromLoadingCube(int importId)
        {
            ModelDeletedFromLoadingCube?.Invoke(this, importId);
        }
        public void OnImportProcessObjectDeleted(int importId)
        {
            ImportProcessObjectDeleted?.Invoke(this, importId);
        }
        public void OnBeforeModelDeleted(SceneFileInfo model)
        {
            BeforeModelDeleted?.Invoke(this, model);
        }
        public void OnAfterModelDeleted(SceneFileInfo model)
        {
            AfterModelDeleted?.Invoke(this, model);
        }
        
        /// <summary>
        /// Calls the registry's RemoveModel directly, bypassing the local-or-network choice made in
        /// RemoveModel(FolderDeleteInfo).
        /// </summary>
        public void RemoveModelFromRegistry(SceneFileInfo sceneFileInfo)
        {
            _modelRegistry.RemoveModel(sceneFileInfo);
        }

        #region SharedContent

        /// <summary>
        /// Wraps the import arguments in a new SceneFileContainer before adding it to the registry
        /// as a local file.
        /// </summary>
        public void AddLocalModel(FileImportEventArgs args)
        {
            CalnoDex.DebugLog($"Added model with ID {args.ImportId}", this);
            var sceneFileIContainer = new SceneFileContainer(args);
            _modelRegistry.AddLocalFile(sceneFileIContainer);
        }

        /// <summary>
        /// Without args no container is created and null is passed, so the remote entry is
        /// registered with no local scene file container.
        /// </summary>
        public void AddRemoteModel(RemoteModelData remoteModelData, FileImportEventArgs args = null)
        {
            CalnoDex.DebugLog("Adding remote model to registry...", this);
            SceneFileContainer newContainer = null;
            if (args != null)
            {
                newContainer = new SceneFileContainer(args);
            }

            _modelRegistry.AddRemoteModel(remoteModelData, newContainer);
            CalnoDex.DebugLog("Added remote model to registry...", this);
        }

        public void UpdateRemoteModels(RemoteModelData[] remoteModels)
        {
            _modelRegistry.AddRemoteModels(remoteModels);
        }

        public void RemoveSharedModel(SceneFileInfo sceneFileInfo)
        {
            _modelRegistry.RemoveSharedContentFromSceneFileInfo(sceneFileInfo);
        }

        public bool GetSceneFileByLocalImportId(int importID, out SceneFileInfo info)
        {
            return _modelRegistry.TryGetModelsByLocalImportId(importID, out info);
        }

        /// <summary>
        /// Looks up by the remote data's shared content container rather than by import id.
        /// </summary>
        public bool TryGetModelByRemoteModelData(RemoteModelData remoteModelData, out SceneFileInfo info)
        {
            return _modelRegistry.TryGetModelBySharedContentContainer(remoteModelData, out info);
        }

        public IReadOnlyList<SceneFileContainer> GetAllLoadedModelsSceneFileContainers()
        {
            return _modelRegistry.GetAllSceneFileContainers();
        }

        public bool HasLocalModelsLoaded()
        {
            return _modelRegistry.HasLocalModels();
        }
        #endregion

        
        /// <summary>
        /// A local import, or any deletion that arrived over the network, goes to the registry's
        /// RemoveModel; a non-local model deleted locally goes through RemoveSceneFileContainer
        /// instead.
        /// </summary>
        public void RemoveModel(FolderDeleteInfo deletionInfo)
        {
            var sceneFileInfo = deletionInfo.SceneFile;
            var isCalledFromNetwork = deletionInfo.IsCalledFromNetwork;
            if (sceneFileInfo.IsLocalImport || isCalledFromNetwork)
            {
                _modelRegistry.RemoveModel(sceneFileInfo);
            }
            else
            {
                _modelRegistry.RemoveSceneFileContainer(sceneFileInfo);
            }
        }

        public List<SceneFileInfo> GetFinishedLocalModels()
        {
            // ToArray().ToList() just yields a new list; it holds only the entries whose local
            // data has reached Finished.
            return GetLocalSceneFiles().Where(con => con.LocalModelData.CurrentState == ContainerState.Finished)
                .ToArray().ToList();
        }
    }
    
}
