/*
 * Acts as the scene's central hub, passing calls on to an injected object registry, importer,
 * exporter, remover and service bundle, and re-raising their events as its own public events.
 * Initialize builds the model merger and initializes the registry and services. Outside code then
 * calls the Register* methods to connect registry, measurement, annotation, multimedia and
 * scene-change events, whose handlers write changes into the registry's serialization data.
 * StartToWaitForSceneImport waits two Update frames, shows a notice if a loaded object was
 * disabled, resets model origin transforms and raises SceneLoadingFinished. OnDestroy clears most
 * public events and unsubscribes every handler whose source is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.Import.CADImport;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.MultiUser.FileSharing;
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.CompareTool;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser.FileSharing;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;
using FileInfo = System.IO.FileInfo;

namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Represents the scene. 
    /// </summary>
    public class SceneManagementMediator : BaseCalnoDexMediator
    {
        /// <summary>
        /// CAD file importer.
        /// </summary>
        [SerializeField]
        private CADFileImporter _cadFileImporterMediator;

        /// <summary>
        /// Scene file sharing system that is used to send and receive content.
        /// </summary>
        [SerializeField]
        private FileSharingMediator _fileSharingMediator;

        /// <summary>
        /// Removes a placeholder object from the loading display by import id when the registry
        /// reports a deletion there; its presence also decides whether CAD import events are
        /// deregistered on destroy.
        /// </summary>
        [SerializeField] private CADImportProgressHandler _cadImportProgressHandler;

        /// <summary>
        /// Provides HasValidSpaceLicense and the SpaceLicenseChanged event; it is only subscribed
        /// in InitializeDemo.
        /// </summary>
        [SerializeField] private LicensingService _licenseManagement;

        /// <summary>
        /// Serializes measurements and handles the interaction.
        /// </summary>
        [SerializeField] private MeasurementManager _measurementManager;

        /// <summary>
        /// Mediator that handles the CrossSection tool.
        /// </summary>
        [SerializeField]
        private CrossSectionWidgetMediator _crossSectionMediator;

        /// <summary>
        /// UI in Space to interact with multimedia elements.
        /// </summary>
        [SerializeField]
        private MultimediaToolGUIMediator _multimediaToolGUIMediator;

        /// <summary>
        /// Used to disable license check in Editor
        /// </summary>
        [SerializeField] 
        private bool _ignoreDemoInEditor;

        /// <summary>
        /// Shown through the notification service by WaitForSpaceLoadingFinishedAsync when the
        /// registry reports an object disabled while loading the scene file.
        /// </summary>
        [SerializeField] private ARESAcknowledgementNotificationContainer _objectDisabledAcknowledgementContainer;

        [SerializeField]
        private ARESAcknowledgementNotificationContainer _exportFailedAcknowledgementContainerContainer;
        
        /// <summary>
        /// Shown by NotifyExportFinished after a save completes.
        /// </summary>
        [SerializeField]
        private ARESAcknowledgementNotificationContainer _saveFinishedAcknowledgementContainerContainer;
        
        [SerializeField]
        private ARESAcknowledgementNotificationContainer _saveFailedAcknowledgementContainerContainer;

        /// <summary>
        /// Handles the creation of all folders used by the ARES Space Solution.
        /// </summary>
        [Inject]
        private SceneFolderManager _directoryManager;

        /// <summary>
        /// Used by ResetAsync, which first clears the models and then resets the remover.
        /// </summary>
        [Inject]
        private SceneRemover _remover;

        /// <summary>
        /// SaveSceneAsync passes its work to this exporter.
        /// </summary>
        [Inject]
        private SceneExporter _sceneExporter;

        /// <summary>
        /// Loads local models and owns the registration of CAD import events, used both directly
        /// and by WaitForSpaceLoadingFinishedAsync.
        /// </summary>
        [Inject]
        private AresSceneImporter _sceneImporter;

        /// <summary>
        /// Only exposed through HandCaptureSerializer; this class does not call it.
        /// </summary>
        [Inject]
        private HandCaptureSerializer _handCaptureSerializer;

        /// <summary>
        /// Bundle that supplies the import, notification, manipulation and scene-change services
        /// used below; it is initialized in Initialize.
        /// </summary>
        [Inject]
        private SceneManagementServices _services;

        /// <summary>
        /// Its AnnotationUpdated event is handled only after RegisterAnnotationManagerEvents is
        /// called.
        /// </summary>
        [Inject]
        public AnnotationManager AnnotationManager;

        [Inject]
        public SceneDeserializer Deserializer;

        /// <summary>
        /// Backing source for most queries here: active space, serialization data, scene file lists
        /// and remote model lookup. Initialize must run before those members are used.
        /// </summary>
        [Inject]
        public SceneObjectRegistry SceneObjectRegistry;

        [Inject]
        public OdinSerializer.SceneSerializer Serializer;

        [Inject]
        private ComparingToolMediator _comparingToolMediator;

        [Inject]
        private StackToolMediator _stackToolMediator;

        /// <summary>
        /// Opens menus restored from a loaded scene and supplies the detached-menu count.
        /// </summary>
        [Inject]
        private HandMenubarMediator _handMenubarMediator;

        /// <summary>
        /// This event is invoked after the initialization of the scene management successfully finished.
        /// </summary>
        public event Action InitializationFinished;

        /// <summary>
        /// Fires when the files in the scene get changed.
        /// </summary>
        public event EventHandler<IReadOnlyList<SceneFileInfo>> SceneFilesChanged;

        /// <summary>
        /// This event is invoked after the loading of the space with all its contents has successfully finished.
        /// </summary>
        public event Action SceneLoadingFinished;

        /// <summary>
        /// Raised by OnSceneSaveFinished and cleared on destroy.
        /// </summary>
        public event Action SceneSaveFinished;

        /// <summary>
        /// Raised by OnSceneItemChanged, which fires on registry item changes, on every measurement
        /// update and on scene-change manager notifications.
        /// </summary>
        public event Action SceneChanged;

        /// <summary>
        /// Raised by OnSavingStarted with this object as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler SceneSavingStarted;

        /// <summary>
        /// An event that is triggered when models are confirmed in this space.
        /// </summary>
        public event EventHandler<IReadOnlyList<SceneFileInfo>> ModelsConfirmed;
        
        /// <summary>
        /// Trigger when before the model is deleted.
        /// </summary>
        public event EventHandler<SceneFileInfo> BeforeModelDeleted;

        /// <summary>
        /// Trigger after the model is deleted.
        /// </summary>
        public event EventHandler<SceneFileInfo> AfterModelDeleted;

        /// <summary>
        /// Raised by OnSceneExportStateChanged with the new saving state.
        /// </summary>
        public event EventHandler<SceneSavingState> ExportStateUpdated;

        /// <summary>
        /// Raised by OnModelExportStateChanged with the new saving state.
        /// </summary>
        public event EventHandler<SceneSavingState> ModelExportUpdated;

        /// <summary>
        /// Raised by OnModelCopyStateChanged with the new saving state.
        /// </summary>
        public event EventHandler<SceneSavingState> ModelCopyUpdated;

        /// <summary>
        /// This event gets triggered when a model has been import into the scene.
        /// </summary>
        public event Action<SceneFileInfo> ModelImportFinished;

        /// <summary>
        /// Raised only through OnDirectoryDetermined, which outside code calls.
        /// </summary>
        public event Action DirectoryDetermined;

        /// <summary>
        /// Carries IsDemo, so true means there is no valid space license.
        /// </summary>
        public event Action<bool> LicenseStatusChanged;

        public CADFileImporter CadFileImporter => _cadFileImporterMediator;

        public FileSharingMediator FileSharingMediator => _fileSharingMediator;

        /// <summary>
        /// Handles the progress display of CAD imports.
        /// </summary>
        public CADImportProgressHandler CadImportProgressHandler => _cadImportProgressHandler;

        /// <summary>
        /// Handles measurement creation and serialization.
        /// </summary>
        public MeasurementManager MeasurementManager => _measurementManager;

        /// <summary>
        /// Mediator to the Multimedia VIew.
        /// </summary>
        public MultimediaToolGUIMediator MultimediaToolGUIMediator => _multimediaToolGUIMediator;

        /// <summary>
        /// Mediator to the CrossSection view.
        /// </summary>
        public CrossSectionWidgetMediator CrossSectionMediator => _crossSectionMediator;

        /// <summary>
        /// Read from the registry on each access, so it follows the registry's current space.
        /// </summary>
        public AresSpace ActiveSpace => SceneObjectRegistry.ActiveSpace;

        /// <summary>
        /// Resolved from CalnoDex on every access, so AppWorldTransform follows the
        /// current app-world service.
        /// </summary>
        private IVeldeLinWorldService _appWorldService => CalnoDex.AppWorldService;
        /// <summary>
        /// The transform holding all app-world related objects.
        /// </summary>
        public Transform AppWorldTransform => _appWorldService.AppWorldTransform;

        /// <summary>
        /// True when the hand menubar reports at least one detached menu.
        /// </summary>
        public bool HasDetachedMenus => HandMenubarMediator.DetachedMenus.Count > 0;

        /// <summary>
        /// Shared serialization store that the measurement, annotation and multimedia handlers
        /// write into.
        /// </summary>
        public SerializationDataManager SerializationData => SceneObjectRegistry.SerializationData;

        /// <summary>
        /// True if the InitializationFinished event has been invoked.
        /// </summary>
        public bool IsInitializationFinished { get; private set; }

        /// <summary>
        /// Starts as true and stays so until UpdateLicense runs after InitializeDemo.
        /// </summary>
        public bool IsDemo { get; private set; } = true;
        /// <summary>
        /// Builds the confirmed file list from the registry on each access, so checking it often
        /// repeats that work.
        /// </summary>
        public bool HasConfirmedFiles => GetConfirmedSceneFiles().Count > 0;
        
        /// <summary>
        /// Folder paths come from the folder manager, which rebuilds them in UpdateLicense through
        /// InitializeFolders.
        /// </summary>
        public ICalriNiaDirectory SceneStartDirectory => _directoryManager.SceneStartDirectory;
        public ICalriNiaDirectory CadStartDirectory => _directoryManager.CadStartDirectory;
        public SceneRemover Remover => _remover;
        public SceneManagementServices Services => _services;
        public SceneExporter SceneExporter => _sceneExporter;
        public AresSceneImporter SceneImporter => _sceneImporter;

        public SceneFolderManager DirectoryManager =>  _directoryManager;
        
        /// <summary>
        /// Null until Initialize runs, so AddModelToSpace, RemoveModelFromSpace and ResetAsync need
        /// Initialize first.
        /// </summary>
        public ModelToSpaceMerger ModelMerger { get; private set; }

        /// <summary>
        /// Exposes the mediator of the Comparing Tool.
        /// </summary>
        public ComparingToolMediator ComparingToolMediator => _comparingToolMediator;

        /// <summary>
        /// Exposes the mediator of the StackingTool.
        /// </summary>
        public StackToolMediator StackToolMediator => _stackToolMediator;

        /// <summary>
        /// Serializer for hand captures.
        /// </summary>
        public HandCaptureSerializer HandCaptureSerializer => _handCaptureSerializer;

        public HandMenubarMediator HandMenubarMediator => _handMenubarMediator;

        /// <summary>
        /// Initializes the ARES Scene. Creates the needed folders and initializes the other mediators.
        /// </summary>
        public override void Initialize()
        {
            // Lets the base mediator set itself up before this class builds on it.
            base.Initialize();

            // The merger gets the registry before the registry is initialized on the next line, so
            // it must not use registry data in its constructor.
            ModelMerger = new ModelToSpaceMerger(SceneObjectRegistry);
            SceneObjectRegistry.Initialize();
            _services.Initialize();

            // Folder creation is started and not awaited, so Initialize returns before the folders
            // exist.
            _directoryManager.CreateSceneFoldersAsync().Forget();
        }

        protected void OnDestroy()
        {
            // Unity calls this when the component is destroyed; it removes subscriptions made
            // through the Register* methods.
            DeregisterEventHandlers();
        }

        public void OnSavingStarted()
        {
            // Outside code calls this so subscribers learn that a save has begun.
            SceneSavingStarted?.Invoke(this, EventArgs.Empty);
        }

        private void SceneObjectRegistry_SceneItemChanged()
        {
            // A change reported by the registry reaches subscribers as SceneChanged.
            OnSceneItemChanged();
        }

        private void SceneObjectRegistry_MenusLoaded(List<MenuData> loadedMenus)
        {
            // Menus restored from a scene file are reopened through the hand menubar.
            _handMenubarMediator.OpenLoadedMenus(loadedMenus);
        }

        /// <summary>
        /// Called when the measurements has been updated in the MeasurementManager.
        /// </summary>
        private void MeasurementManager_MeasurementUpdated(MeasurementUpdateArgs args)
        {
            // Create adds the measurement and Deleted removes it. Any other mode changes no data
            // but still reaches the SceneChanged notification below.
            if (args.Mode == UpdateMode.Create)
            {
                AddMeasurement(args);
            }

            else if (args.Mode == UpdateMode.Deleted)
            {
                DeleteMeasurement(args);
            }

            // Runs for every mode, so each measurement update raises SceneChanged once.
            OnSceneItemChanged();
        }

        private void AnnotationManager_AnnotationUpdated(AnnotationUpdateArgs args)
        {
            // The full annotation list from the event is converted, and it replaces the active
            // scene item's annotation data rather than being merged into it.
            var annotationData = AnnotationFactory.CreateAnnotationsData(args.Annotations);
            SerializationData.ActiveSceneItem.AnnotationData = annotationData;
        }

        private void MultimediaManager_MultimediaUpdated(MultimediaUpdateArgs args)
        {
            // Create adds the file, UpdatePath finds the saved entry by its old path, and every
            // other mode finds it by its current path.
            if (args.Mode == MultimediaUpdateMode.Create)
            {
                SerializationData.AddMediaFile(args.MediaFile);
            }
            else if (args.Mode == MultimediaUpdateMode.UpdatePath)
            {
                // The stored entry still holds the old path, so it is found by OriginalPath. First
                // throws InvalidOperationException if no saved file has that path.
                var savedFile = SerializationData.GetMediaFiles().First(x => x.Path.Equals(args.MediaFile.OriginalPath));
                // The path is replaced along with position, rotation and open state, so later
                // lookups must use the new path.
                savedFile.Path = args.MediaFile.Path;
                savedFile.Position = args.MediaFile.Position;
                savedFile.Rotation = args.MediaFile.Rotation;
                savedFile.IsOpen = args.MediaFile.IsOpen;
            }
            else
            {
                // First throws InvalidOperationException when no saved entry has the given path,
                // and this applies to every mode handled in this branch.
                MultimediaSaveDataItem savedFile = SerializationData
                    .GetMediaFiles()
                    .First(x => x.Path.Equals(args.MediaFile.Path));

                // Only Update and Deleted change data; any other mode that reaches here does the
                // lookup and nothing else.
                if (args.Mode == MultimediaUpdateMode.Update)
                {
                    savedFile.Path = args.MediaFile.Path;
                    savedFile.Position = args.MediaFile.Position;
                    savedFile.Rotation = args.MediaFile.Rotation;
                    savedFile.IsOpen = args.MediaFile.IsOpen;
                }
                else if (args.Mode == MultimediaUpdateMode.Deleted)
                {
                    // Removes the entry found by path from the saved media files.
                    SerializationData.RemoveMediaFile(savedFile);
                }
            }
        }

        /// <summary>
        /// Delete Measurement and notifies About changes.
        /// </summary>
        private void DeleteMeasurement(MeasurementUpdateArgs args)
        {
            var measurement = args.UpdatedMeasurement;
            // Removes the item from serialization data only; unlike AddMeasurement, this does not
            // touch the active space.
            SerializationData.RemoveMeasurementItem(measurement);

            // Tells the registry that serialization data changed, which AddMeasurement does not
            // do.
            SceneObjectRegistry.OnSerializationItemChanged();
        }

        /// <summary>
        /// Adds measurement and notifies About changes.
        /// </summary>
        private void AddMeasurement(MeasurementUpdateArgs args)
        {
            // A create event with no measurement is ignored, although the calling handler still
            // raises SceneChanged.
            if (args.UpdatedMeasurement == null)
            {
                return;
            }

            var measurement = args.UpdatedMeasurement;

            // The measurement goes into both the live space and the serialization data so that it
            // is both shown and saved.
            ActiveSpace.AddMeasurement(measurement);
            SerializationData.AddMeasurement(measurement);
        }


        /// <summary>
        /// Triggers the SceneItem changed event. This is called when something is placed and so on.
        /// </summary>
        private void SceneChangedObjectManager_ObjectChangedInScene(object sender, EventArgs e)
        {
            // The sender and arguments are dropped; subscribers only get the SceneChanged signal.
            OnSceneItemChanged();
        }

        public void OnSceneItemChanged()
        {
            SceneChanged?.Invoke();
        }

        /// <summary>
        /// Invokes the InitializationFinished event. Called from an external managing mediator
        /// once the initialization of the scene management has successfully finished.
        /// </summary>
        public void OnInitializationFinished()
        {
            // The flag is set before the event fires, so handlers that check
            // IsInitializationFinished already see true.
            IsInitializationFinished = true;
            InitializationFinished?.Invoke();
        }

        public void InitializeDemo()
        {
            // Each call adds another subscription, so calling InitializeDemo twice makes
            // UpdateLicense run twice for each license change.
            _licenseManagement.SpaceLicenseChanged += LicenseManagement_LicenseChanged;

            // Runs once right away so IsDemo and the folders match the current license before any
            // change event arrives.
            UpdateLicense();
        }

        private void LicenseManagement_LicenseChanged()
        {
            UpdateLicense();
        }

        private void UpdateLicense() {
            // A valid space license turns demo mode off; without one IsDemo is true.
            IsDemo = !_licenseManagement.HasValidSpaceLicense;
            // Subscribers get the new status before the folders are rebuilt on the next line.
            OnLicenseStatusChanged();
            // Rebuilds the folder setup after each license evaluation, so the folders depend on
            // the license state.
            _directoryManager.InitializeFolders();
        }
        
        private void OnLicenseStatusChanged()
        {
            LicenseStatusChanged?.Invoke(IsDemo);
        }

        public void OnDirectoryDetermined()
        {
            DirectoryDetermined?.Invoke();
        }

        public void UpdateSpaceName(string sceneName)
        {
            SceneObjectRegistry.UpdateSpaceName(sceneName);
        }

        public bool TryGetSceneFileInfoBySharedContentContainer(RemoteModelData remoteModelData,
            out SceneFileInfo sceneFileInfo)
        {
            // The lookup goes to the registry; false means no model matches the remote data.
            return SceneObjectRegistry.TryGetModelByRemoteModelData(remoteModelData, out sceneFileInfo);
        }

        public IReadOnlyList<SceneFileInfo> GetLocalSceneFiles()
        {
            return SceneObjectRegistry.GetLocalSceneFiles();
        }
        
        /// <summary>
        /// Being async void, callers cannot await the save or catch its exceptions. The two
        /// trailing arguments are passed as null.
        /// </summary>
        public async void SaveSceneAsync(string sceneFileName)
        {
            await _sceneExporter.ExportSceneAsync(sceneFileName, null, null);
        }

        public IReadOnlyList<SceneFileContainer> GetAllLoadedModelsContainers()
        {
            return SceneObjectRegistry.GetAllLoadedModelsSceneFileContainers();
        }

        public List<SceneFileInfo> GetSuccessfullyImportedModels()
        {
            return SceneObjectRegistry.GetAllNotFailedOrCanceledSceneFiles();
        }

        public void OnModelsChanged(List<SceneFileInfo> successfullyImportedFiles)
        {
            SceneFilesChanged?.Invoke(this, successfullyImportedFiles);
        }

        public List<SceneFileInfo> GetConfirmedSceneFiles()
        {
            return SceneObjectRegistry.GetConfirmedFiles();
        }

        public IReadOnlyList<SceneFileInfo> GetRemoteSceneFiles()
        {
            return SceneObjectRegistry.GetRemoteSceneFiles();
        }

        public async UniTask LoadLocalModelAsync(ModelImportArgs args)
        {
            // Awaits the importer, so the caller's await covers the whole local load.
            await _sceneImporter.LoadLocalModelAsync(args);
        }

        public async UniTask LoadRemoteModelAsync(RemoteModelData remoteModelData)
        {
            CalnoDex.DebugLog("Loading remote model...", this);
            // The remote data is wrapped in file-sharing parameters, and the data read back from
            // them is what goes to the registry.
            var parameters = new FileSharingIOParameters(remoteModelData);
            var remoteFile = remoteModelData.File;

            // If the remote file does not exist, the method returns with nothing imported and
            // nothing logged.
            if (await remoteFile.ExistsAsync())
            {
                //Import Content received from the sender
                await UniTask.SwitchToMainThread();
                CalnoDex.DebugLog("Importing remote model", this);
                // The import runs synchronously after the switch to the main thread; it yields
                // event args only on success, and only then is the model registered.
                if (_cadFileImporterMediator.ImportModel(remoteFile, out var importEventArgs))
                {
                    CalnoDex.DebugLog("Adding remote model to registry", this);
                    SceneObjectRegistry.AddRemoteModel(parameters.RemoteModelData, importEventArgs);
                }
                else
                {
                    CalnoDex.DebugLogError($"Failed to import file \"{remoteFile.FullSystemPath}\"", this);
                }
            }
        }

        public async UniTask ResetAsync()
        {
            // Models are cleared before the remover resets, and the merger is reset last, after
            // both awaits finish.
            await _remover.ClearModelsAsync();
            await _remover.ResetAsync();
            ModelMerger.Reset();
        }

        public void UpdateChangedTransforms(ModelTransformUpdateInfo updateInfo)
        {
            // Only the serialization data is updated; no change event is raised here.
            SerializationData.UpdateModelTransform(updateInfo);
        }

        private void SceneRegistry_AfterModelDeleted(object sender, SceneFileInfo args)
        {
            // Passes the registry's sender through, while BeforeModelDeleted is raised with this
            // object as sender.
            AfterModelDeleted?.Invoke(sender, args);
        }

        private async void SceneRegistry_ModelsChanged(object sender, IReadOnlyList<SceneFileInfo> changedModels)
        {
            // Registry events can arrive off the main thread; switching first makes the re-raised
            // events run on Unity's main thread.
            await UniTask.SwitchToMainThread();
            
            // Despite its name, the list holds every changed model, not only successfully imported
            // ones.
            var successfullyImportedFiles = changedModels.ToList();
            OnModelsChanged(successfullyImportedFiles);
            // Only models in Confirmed state are passed on, and ModelsConfirmed fires even when
            // the filtered list is empty.
            var confirmSceneFileInfos = changedModels.Where(c => c.CurrentState == ContainerState.Confirmed).ToList();
            OnModelConfirmed(confirmSceneFileInfos);
        }

        private void SceneRegistry_DeletedObjectInLoadingCube(object sender, int importId)
        {
            // The registry reports the import id, and the progress handler removes the matching
            // placeholder.
            _cadImportProgressHandler.DeleteObject(importId);
        }

        private void SceneRegistry_DeletedImportProcess(object sender, int importId)
        {
            // Deleting an object still being imported asks the general import service to cancel
            // that import by id.
            _services.GeneralImportService.TryToCancelImport(importId);
        }

        private void SceneRegistry_BeforeModelDeleted(object sender, SceneFileInfo model)
        {
            OnBeforeModelDeleted(model);
        }

        private void OnBeforeModelDeleted(SceneFileInfo model)
        {
            // Raised with this object as sender, unlike AfterModelDeleted.
            BeforeModelDeleted?.Invoke(this, model);
        }

        private void OnModelConfirmed(List<SceneFileInfo> confirmSceneFileInfos)
        {
            ModelsConfirmed?.Invoke(this, confirmSceneFileInfos);
        }

        /// <summary>
        /// Takes the tree structure of a model and adds it additively to the space.
        /// Modifies the IDs of all serializable objects to make them unique, sets root to space.
        /// </summary>
        public void AddModelToSpace(HierarchyTree tree)
        {
            // Passes the work to the merger created in Initialize, so it fails before Initialize
            // has run.
            ModelMerger.AddModelToSpace(tree);
        }

        /// <summary>
        /// Removes the objects in a model tree from the space.
        /// </summary>
        public void RemoveModelFromSpace(List<HierarchyTree> trees)
        {
            // Passes the work to the merger created in Initialize.
            ModelMerger.RemoveModelFromSpace(trees);
        }

        /// <summary>
        /// Registers for cad import events and awaits the loaded import.
        /// </summary>
        public void StartToWaitForSceneImport()
        {
            // The token is cancelled when this component is destroyed, which stops the wait at its
            // next yield.
            var cancellationToken = this.GetCancellationTokenOnDestroy();
            // Started and not awaited; the caller returns at once and SceneLoadingFinished signals
            // completion.
            WaitForSpaceLoadingFinishedAsync(cancellationToken).Forget();
        }

        private async UniTask WaitForSpaceLoadingFinishedAsync(CancellationToken token)
        {
            // Waits one Update frame before registering import events.
            await UniTask.Yield(PlayerLoopTiming.Update,
                token); //ensures, that the command from the event "adding all original cad objects to the registry" changed the serialization objects

            // CAD import events are registered only after that first frame has passed.
            _sceneImporter.RegisterCadImportEvents();

            if (SceneObjectRegistry.HasObjectDisabledFromLoadingFile)
            {
                _services.NotificationService.CreateNotification(_objectDisabledAcknowledgementContainer);
            }

            // A second Update frame passes before the origin transforms are recorded.
            await UniTask.Yield(PlayerLoopTiming.Update,
                token); //ensures, that the measurments are instantiated
            // Origins are recorded after loading so that later manipulation can compare against
            // the loaded placement.
            UpdateModelOriginStates();

            OnSceneLoadingFinished();
        }

        private void UpdateModelOriginStates()
        {
            // Goes through every model that did not fail or get cancelled. Models without local
            // data, or with no roots, are skipped.
            var loadedModels = GetSuccessfullyImportedModels();
            foreach (var loadedModel in loadedModels)
            {
                if (loadedModel.HasLocalData)
                {
                    var roots = loadedModel.LocalModelData.Roots;
                    if (roots.Count > 0)
                    {
                        // Only the first root of each model has its original transform recorded;
                        // any other roots are left unchanged.
                        _services.ManipulationService.UpdateOriginalTransform(roots[0]);
                    }
                }
            }
        }
 
        public void UpdatedRemoteContent(RemoteModelData[] sharedContentContainers)
        {
            // The array is passed as a whole to the registry, which reconciles it with its remote
            // models.
            SceneObjectRegistry.UpdateRemoteModels(sharedContentContainers);
        }

        public void OnSceneLoadingFinished()
        {
            // Change watching starts before subscribers hear that loading finished, so changes
            // they make are already tracked.
            _services.SceneChangedObjectManager.StartWatching();
            SceneLoadingFinished?.Invoke();
        }

        private void ClearEventHandlers()
        {
            // Resets these nine events. InitializationFinished, SceneFilesChanged, SceneChanged,
            // ModelsConfirmed, BeforeModelDeleted and AfterModelDeleted keep their subscribers.
            SceneLoadingFinished = null;
            LicenseStatusChanged = null;
            ModelImportFinished = null;
            SceneSavingStarted = null;
            SceneSaveFinished = null;
            ExportStateUpdated = null;
            ModelExportUpdated = null;
            ModelCopyUpdated = null;
            DirectoryDetermined = null;
        }

        private void DeregisterEventHandlers() 
        {
            // Events are cleared first, so nothing can be raised to outside subscribers while the
            // handlers below are removed.
            ClearEventHandlers();

            // The general import service being present decides whether the registry drops its
            // import-service subscriptions.
            if (_services.GeneralImportService != null)
            {
                SceneObjectRegistry.DeregisterGeneralImportServiceEvents();
            }

            // Each source below is checked for null so that destroying a partly set-up mediator
            // does not throw.
            if (SceneObjectRegistry != null)
            {
                DeregisterSceneRegistryEvents();
            }

            if (_services.SceneChangedObjectManager != null)
            {
                DeregisterSceneChangeManagerEvents();
            }

            if (_measurementManager != null)
            {
                DeregisterMeasurementManagerEvents();
            }

            if (_cadImportProgressHandler != null)
            {
                DeregisterCadImportEvents();
            }

            if (AnnotationManager != null)
            {
                DeregisterAnnotationManagerEvents();
            }

            if (_multimediaToolGUIMediator != null)
            {
                DeregisterMultimediaManagerEvents();
            }
        }

        /// <summary>
        /// Public entry that lets outside code register the importer's CAD events;
        /// WaitForSpaceLoadingFinishedAsync also registers them.
        /// </summary>
        public void RegisterCadImportEvents()
        {
            _sceneImporter.RegisterCadImportEvents();
        }

        private void DeregisterCadImportEvents()
        {
            _sceneImporter.DeregisterCadImportEvents();
        }

        public void RegisterSceneObjectRegistryEvents()
        {
            // Each handler added here is removed in DeregisterSceneRegistryEvents; calling this
            // twice would make every handler run twice.
            SceneObjectRegistry.BeforeModelDeleted += SceneRegistry_BeforeModelDeleted;
            SceneObjectRegistry.AfterModelDeleted += SceneRegistry_AfterModelDeleted;
            SceneObjectRegistry.SceneFilesChanged += SceneRegistry_ModelsChanged;
            SceneObjectRegistry.ModelDeletedFromLoadingCube += SceneRegistry_DeletedObjectInLoadingCube;
            SceneObjectRegistry.ImportProcessObjectDeleted += SceneRegistry_DeletedImportProcess;
            SceneObjectRegistry.SceneItemChanged += SceneObjectRegistry_SceneItemChanged;
            SceneObjectRegistry.MenusLoaded += SceneObjectRegistry_MenusLoaded;
        }

        private void DeregisterSceneRegistryEvents()
        {
            SceneObjectRegistry.BeforeModelDeleted -= SceneRegistry_BeforeModelDeleted;
            SceneObjectRegistry.AfterModelDeleted -= SceneRegistry_AfterModelDeleted;
            SceneObjectRegistry.SceneFilesChanged -= SceneRegistry_ModelsChanged;
            SceneObjectRegistry.ModelDeletedFromLoadingCube -= SceneRegistry_DeletedObjectInLoadingCube;
            SceneObjectRegistry.ImportProcessObjectDeleted -= SceneRegistry_DeletedImportProcess;
            SceneObjectRegistry.SceneItemChanged -= SceneObjectRegistry_SceneItemChanged;
            SceneObjectRegistry.MenusLoaded -= SceneObjectRegistry_MenusLoaded;
        }

        public void RegisterMeasurementManagerEvents()
        {
            // Pairs with DeregisterMeasurementManagerEvents, which OnDestroy calls when the
            // measurement manager exists.
            _measurementManager.MeasurementUpdated += MeasurementManager_MeasurementUpdated;
        }

        private void DeregisterMeasurementManagerEvents()
        {
            _measurementManager.MeasurementUpdated -= MeasurementManager_MeasurementUpdated;
        }

        public void RegisterAnnotationManagerEvents()
        {
            // Pairs with DeregisterAnnotationManagerEvents, which OnDestroy calls when the
            // annotation manager exists.
            AnnotationManager.AnnotationUpdated += AnnotationManager_AnnotationUpdated;
        }

        private void DeregisterAnnotationManagerEvents()
        {
            AnnotationManager.AnnotationUpdated -= AnnotationManager_AnnotationUpdated;
        }

        public void RegisterMultimediaManagerEvents()
        {
            // Pairs with DeregisterMultimediaManagerEvents, which OnDestroy calls when the
            // multimedia mediator exists.
            MultimediaToolGUIMediator.MultimediaUpdated += MultimediaManager_MultimediaUpdated;
        }

        private void DeregisterMultimediaManagerEvents()
        {
            MultimediaToolGUIMediator.MultimediaUpdated -= MultimediaManager_MultimediaUpdated;
        }

        public void RegisterSceneChangeManagerEvents()
        {
            // Pairs with DeregisterSceneChangeManagerEvents, which OnDestroy calls when the
            // scene-change manager exists.
            _services.SceneChangedObjectManager.SceneObjectHasChanged += SceneChangedObjectManager_ObjectChangedInScene;
        }

        private void DeregisterSceneChangeManagerEvents()
        {
            _services.SceneChangedObjectManager.SceneObjectHasChanged -= SceneChangedObjectManager_ObjectChangedInScene;
        }

        public void OnModelExportStateChanged(SceneSavingState newState)
        {
            // Passes the new model export state to subscribers with this object as sender.
            ModelExportUpdated?.Invoke(this, newState);
        }

        public void OnSceneSaveFinished()
        {
            // Called from outside when a save completes; it raises the event only and shows no
            // notice.
            SceneSaveFinished?.Invoke();
        }

        public void OnSceneExportStateChanged(SceneSavingState newState)
        {
            // Passes the new scene export state to subscribers with this object as sender.
            ExportStateUpdated?.Invoke(this, newState);
        }

        public void OnModelCopyStateChanged(SceneSavingState newState)
        {
            // Passes the new model copy state to subscribers with this object as sender.
            ModelCopyUpdated?.Invoke(this, newState);
        }

        public void NotifyExportFinished()
        {
            // Shows the save-finished acknowledgement through the notification service.
            _services.NotificationService.CreateNotification(_saveFinishedAcknowledgementContainerContainer);
        }
        
        public void OnModelImportFinished(SceneFileInfo sceneFile)
        {
            // Subscribers receive the imported scene file directly, with no sender.
            ModelImportFinished?.Invoke(sceneFile);
        }

        public async UniTask RemoveAllMeasurements()
        {
            // Awaits the measurement manager's removal of all measurements with its flag set to
            // false.
            await MeasurementManager.RemoveAllMeasurementsAsync(false);
        }
    }
}
