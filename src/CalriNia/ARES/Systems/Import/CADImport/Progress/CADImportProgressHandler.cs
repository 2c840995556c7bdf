/*
 * Tracks each CAD file import from the moment the import service reports it started until the
 * model is confirmed, scaled, oriented and placed in the scene. Each import gets a
 * CADImportProgressContainer in a shared list, found by import id, root set or tree. Events from
 * the import, hierarchy, visualizer and selection services fill that container in stage by stage,
 * while the GUI controller's loader shows the combined progress. Update finalizes at most one
 * fully ready container per frame and fits its roots into a loading cube through a child named
 * RootTemp. GUI callbacks then preview the scale and change the up vector, unit, pivot and
 * mirroring on that RootTemp until the user confirms or deletes the import, after which the
 * container is dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using Zenject;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.SceneManagement;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.VeldeLin.Utilities.UnityEngineUtils;
using CalriNia.Services.HierarchyService;
using UnityEngine.Localization.Tables;
using UtilityBox;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class CADImportProgressHandler : BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Shown when an import fails without attached exceptions; its body gets the file's display
        /// name.
        /// </summary>
        [SerializeField] private ARESAcknowledgementNotificationContainer _importFailedAcknowledgementContainer = default;
        /// <summary>
        /// Shown for every NotSupportedException found among a failed import's exceptions.
        /// </summary>
        [SerializeField] private ARESAcknowledgementNotificationContainer _importFailedUnsupportedJtVersionContainer = default;
        /// <summary>
        /// Shown when no importer matches a file, except for a ".svf" extension; its body gets the
        /// file name and the extension.
        /// </summary>
        [SerializeField] private ARESAcknowledgementNotificationContainer _importFailedNoImporterFoundContainer = default;
        [SerializeField] private SettingsManager _settingsManager = default;
        [SerializeField] private SceneViewManager _sceneViewManager = default;
        [SerializeField] private SceneManagementMediator _sceneManagementMediator = default;
        [SerializeField] private CADFileImporter _cadFileImporter = default;
        [SerializeField] private RealignmentMediator _realignmentMediator = default;
        /// <summary>
        /// A single confirmation dialog serves every delete request; its buttons are rebound to the
        /// requested import id each time it opens.
        /// </summary>
        [SerializeField, Header("Notifications")] private ARESConfirmationNotificationContainer DeleteObjectConfirmationContainer = default;
        /// <summary>
        /// Shown when an import completes but produced no active renderer.
        /// </summary>
        [SerializeField] private ARESAcknowledgementNotificationContainer _fileNotValidNotificationContainer = default;
        /// <summary>
        /// Looks up scene files by local import id; used to push progress, source import state and
        /// the finished tree to the matching scene file.
        /// </summary>
        [Inject] private SceneObjectRegistry _sceneRegistry = default;

        [SerializeField] private List<ImportProgressGUIContainer> _GUIContainers = new List<ImportProgressGUIContainer>();
        /// <summary>
        /// Labels for the spawn position dropdown, resolved to strings in the current locale each
        /// time an import starts.
        /// </summary>
        [SerializeField] private List<LocalizedString> _objectPositionIds = new List<LocalizedString>();

        /// <summary>
        /// Holds one entry per import, from ImportService_ImportStarted until Gui_FinishedLoader
        /// removes it; handlers find their entry by import id, root set or tree and ignore events
        /// with no match.
        /// </summary>
        private List<CADImportProgressContainer> _progressContainers = new List<CADImportProgressContainer>();
        private ImportProgressGUIContainer _activeGUIContainer;
        private IImportProgressGUIController _elementGuiController;

        private ICalriNiaGeneralImportService _importService;
        private IHierarchyService _hierarchyService;
        private ICalriNiaSelectionService _selectionService;
        private ICalriNiaNotificationService _notificationService;

        public ObjectVisualizer Visualizer;

        private const string SETTINGS_CATEGORY = "Import";
        /// <summary>
        /// Seconds the previewed scale stays in place before RevertPreview starts restoring the old
        /// scale.
        /// </summary>
        private const float SCALE_PREVIEW_TOTAL_DURATION = 3f;
        /// <summary>
        /// Seconds each ScaleRoutine lerp takes, both when the preview grows and when each root is
        /// restored.
        /// </summary>
        private const float SCALE_LERP_DURATION = 1f;
        /// <summary>
        /// Pause after the restore lerps before the loading cube is shown again.
        /// </summary>
        private const float CUBE_REENABLE_TIMING_BUFFER = 0.1f;
        /// <summary>
        /// Name of the child under a loading cube that carries the model's roots; fitting, preview
        /// scaling and mirroring all find it by this name.
        /// </summary>
        private const string TEMP_ROOT_NAME = "RootTemp";

        //Progress messages
        private const string LOADER_FINISED_MSG = "Loader Finished";
        private const string IMPORT_STARTED_MSG = "Import Started";
        private const string IMPORT_PROGRESS_MSG = "Import Progress";
        private const string IMPORT_COMPLETED_MSG = "Import Completed";
        private const string TREE_CREATED_MSG = "Tree Created";
        private const string TREE_INITIALIZED_MSG = "Tree Initialized";
        private const string TREE_READY_MSG = "Tree Ready";
        private const string VISUALIZATION_MODE_INIT_FINISHED_MSG = "Visualization Mode Initialization Finished";
        private const string PREPARE_SELECTION_FINISHED_MSG = "Selection Preparation Finished";
        private const string PROGRESS_PREPARE_SELECTION_MSG = "Selection Preparation Progress";

        /// <summary>
        /// Seconds over which ShowObjects spreads the layer change of objects that carry renderers.
        /// </summary>
        [SerializeField] private float _popInTime = 3f;
        /// <summary>
        /// Import ids whose model is deleted as soon as the scene management mediator reports that
        /// model's import finished.
        /// </summary>
        private List<int> _waitingToBeDeletedModelIndex = new List<int>();

        private float _cubeFillMultiplier = 0.7f; //used to have the sides of different axis not overlap as much when aligning to other objects dimensions - set to 1f for all sides of target size to be touching the object - can be enlarged after preview when having multiple loading cubes

        /// <summary>
        /// Cube visibility requested through ShowLoadingCube before a container for that id
        /// existed; ImportService_ImportStarted acts on the entries that are true.
        /// </summary>
        private readonly Dictionary<int, bool> _manipulationPrivilegeDelayed = new Dictionary<int, bool>();

        protected IImportProgressGUIController GUIElementGUIController => _elementGuiController;

        /// <summary>
        /// Layer that ShowObjects assigns to every transform under the imported roots.
        /// </summary>
        public UnityLayer ImportDoneLayer = UnityLayer.Default;

        public float PopInTime => _popInTime;

        /// <summary>
        /// Raised once per import, after its container is in the list and its GUI has been
        /// initialized.
        /// </summary>
        public event EventHandler<CADImportProgressContainer> OnImportProgressFeedbackCreated;
        /// <summary>
        /// Raised from Gui_FinishedLoader only for imports that neither failed nor were cancelled.
        /// </summary>
        public event EventHandler<CADImportProgressContainer> ImportCompleted;
        public event EventHandler<FileImportEventArgs> OnFileImportFailed;
        public event EventHandler<FileImportEventArgs> OnFileImportCanceled;
        /// <summary>
        /// Carries the container's hierarchy tree when an import is confirmed, including imports
        /// confirmed on their way to deletion.
        /// </summary>
        public event EventHandler<HierarchyTree> ObjectImportConfirmed;
        /// <summary>
        /// Raised after the deleted import's loader has been destroyed.
        /// </summary>
        public event EventHandler<int> ObjectImportDeleted;

        /// <summary>
        /// Passes through to the GUI controller, so it works only after Initialize has created that
        /// controller.
        /// </summary>
        public Dictionary<int, ARESObjectLoader> Loaders => GUIElementGUIController.Loaders;

        #region Initialization
        /// <summary>
        /// Services are fetched first because RegisterEvents subscribes to them, and Visualizer
        /// must already be assigned for the same reason. The GUI controller and the active GUI
        /// container come out of InitializeGuiParameters last.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeServices();
            RegisterEvents();

            InitializeGuiParameters<ImportProgressGUIContainer, ImportProgressGUIActions, IImportProgressGUIController>(_GUIContainers, out _activeGUIContainer, out _, out _elementGuiController);
        }

        /// <summary>
        /// Returns true and shows the cube only when a container for the id exists. It also grants
        /// that container manipulation privilege, so Update fits the model into the cube and
        /// ConfirmImport applies the final scale.
        /// </summary>
        private bool ShouldShowLoadingCube(int id)
        {
            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == id);

            if (container != null)
            {
                container.HasManipulationPriviledge = true;

                GUIElementGUIController.ShowLoadingCube(id);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Hands a transform for the given import's loading cube to the GUI controller.
        /// </summary>
        public void SetManuallyTransformToCube(int id, TransformInfo info)
        {
            GUIElementGUIController.SetTransformToCube(id, info);
        }

        /// <summary>
        /// loads the LoadingCube (asset) considering the currently active ICameraMechanics
        /// </summary>
        ///
        /// <param name="id">Import Id for which to show the loading cube</param>
        public void ShowLoadingCube(int id, bool isCubeVisible)
        {
            // If the container does not exist yet, the requested visibility is remembered per id.
            // When that import starts, a stored true shows the cube and the entry is removed,
            // while a stored false stays in the dictionary. Example: ShowLoadingCube(5, true)
            // before import 5 starts stores 5 → true.
            if (ShouldShowLoadingCube(id))
                return;
            else
                _manipulationPrivilegeDelayed[id] = isCubeVisible;

        }

        /// <summary>
        /// Mirrors the model by negating one local scale axis of RootTemp under the import's cube.
        /// Which axis belongs to a mirror direction depends on RootTemp's current local rotation,
        /// which the fit step or Gui_UpVectorApplied sets from an up vector. With a Z or NZ
        /// orientation, TopBottom flips z, LeftRight flips x and FrontBack flips y. Mirroring twice
        /// on the same axis restores the original scale.
        /// </summary>
        public void Gui_MirroredAndRecentered(int id, MirrorAxis mirrorAxis)
        {
            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == id);
            // Both the container and RootTemp are dereferenced at once, so the import must still
            // be in the list and already fitted into its cube.
            var containerRoot = GUIElementGUIController.GetCubeByID(container.Arguments.ImportId).GetChildren().FirstOrDefault(x => x.gameObject.name == TEMP_ROOT_NAME);
            var containerLocalScale = containerRoot.localScale;
            var containerRotation = containerRoot.localRotation;

            // Unity's quaternion equality is approximate, based on the dot product, so small drift
            // still matches. Any orientation outside the Y and Z families falls through to the
            // last branch.
            if (containerRotation == TransformExtensions.GetOrientation(UpVector.Y) || containerRotation == TransformExtensions.GetOrientation(UpVector.NY))
            {
                switch (mirrorAxis)
                {
                    case MirrorAxis.TopBottom:
                        // For Y and NY orientations, TopBottom negates x, LeftRight negates y and
                        // FrontBack negates z.
                        containerRoot.localScale = new Vector3(containerLocalScale.x * -1, containerLocalScale.y * 1, containerLocalScale.z * 1);
                        break;
                    case MirrorAxis.LeftRight:
                        containerRoot.localScale = new Vector3(containerLocalScale.x * 1, containerLocalScale.y * -1, containerLocalScale.z * 1);
                        break;
                    case MirrorAxis.FrontBack:
                        containerRoot.localScale = new Vector3(containerLocalScale.x * 1, containerLocalScale.y * 1, containerLocalScale.z * -1);
                        break;
                }
            }
            else if (containerRotation == TransformExtensions.GetOrientation(UpVector.Z) || containerRotation == TransformExtensions.GetOrientation(UpVector.NZ))
            {
                switch (mirrorAxis)
                {
                    case MirrorAxis.TopBottom:
                        containerRoot.localScale = new Vector3(containerLocalScale.x * 1, containerLocalScale.y * 1, containerLocalScale.z * -1);
                        break;
                    case MirrorAxis.LeftRight:
                        containerRoot.localScale = new Vector3(containerLocalScale.x * -1, containerLocalScale.y * 1, containerLocalScale.z * 1);
                        break;
                    case MirrorAxis.FrontBack:
                        containerRoot.localScale = new Vector3(containerLocalScale.x * 1, containerLocalScale.y * -1, containerLocalScale.z * 1);
                        break;
                }
            }
            else
            {
                // For every other orientation, TopBottom negates y, LeftRight negates x and
                // FrontBack negates z.
                switch (mirrorAxis)
                {
                    case MirrorAxis.TopBottom:
                        containerRoot.localScale = new Vector3(containerLocalScale.x * 1, containerLocalScale.y * -1, containerLocalScale.z * 1);
                        break;
                    case MirrorAxis.LeftRight:
                        containerRoot.localScale = new Vector3(containerLocalScale.x * -1, containerLocalScale.y * 1, containerLocalScale.z * 1);
                        break;
                    case MirrorAxis.FrontBack:
                        containerRoot.localScale = new Vector3(containerLocalScale.x * 1, containerLocalScale.y * 1, containerLocalScale.z * -1);
                        break;
                }
            }
        }

        private void InitializeServices()
        {
            _importService = CalnoDex.GetService<ICalriNiaGeneralImportService>();
            _hierarchyService = CalnoDex.GetService<IHierarchyService>();
            _selectionService = CalnoDex.GetService<ICalriNiaSelectionService>();
            _notificationService = CalnoDex.NotificationService;
        }

        private void RegisterEvents()
        {
            // ImportStarted is the only handler that adds a container; the progress and completion
            // handlers ignore ids without one.
            _importService.ImportCompletedSuccessfully += ImportService_ImportCompletedSuccessfully;
            _importService.ImportProgress += ImportService_ImportProgress;
            _importService.ImportStarted += ImportService_ImportStarted;
            _importService.ImportFailed += ImportService_ImportFailed;
            _importService.ImportCanceled += ImportService_ImportCanceled;
            _importService.ImporterNotFound += ImportService_ImporterNotFound;

            // Each hierarchy stage advances the tree progress. Created matches a container by its
            // roots and stores the tree, while Initialized and Ready match by that stored tree, so
            // they rely on Created having run first.
            _hierarchyService.Register(HierarchyStatus.Created, HierarchyService_TreeCreated);
            _hierarchyService.Register(HierarchyStatus.Initialized, HierarchyService_TreeInitialized);
            _hierarchyService.Register(HierarchyStatus.Ready, HierarchyService_TreeReady);
            // The visualizer and selection events complete the last two readiness stages that
            // Update waits for.
            Visualizer.OnModeInitializationFinished += Visualizer_ModeInitializationFinished;
            _selectionService.PreparationProgressEvent += SelectionService_SelectionPreparationProgress;
        }

        //Import non svf file
        private void ImportService_ImporterNotFound(object sender, ICalriNiaFile e)
        {
            // The comparison is exact and case-sensitive, so only a lowercase ".svf" extension is
            // skipped without a notice.
            if (e.Extension == ".svf") return;

            _importFailedNoImporterFoundContainer.DynamicBodyParameters = new[] { e.FileName, e.Extension };
            _notificationService.CreateNotification(_importFailedNoImporterFoundContainer);
        }
        #endregion

        #region GUI_Setting
        /// <summary>
        /// Binds each GUI action to a handler here; releasing the loader and pressing confirm both
        /// end in ConfirmImport.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions() //Sets stuff
        {
            return new ImportProgressGUIActions
            {
                CloseGUI = Gui_ClosedGui,
                ReleaseLoader = Gui_ReleasedLoader,
                FinishedLoader = Gui_FinishedLoader,
                ConfirmImport = Gui_ImportConfirmed,
                CancelImporting = Gui_ImportCancelled,
                DeleteImportedObject = Gui_DeleteObject,
                ApplyImportedScale = Gui_ImportScaleApplied,
                ApplyUpVector = Gui_UpVectorApplied,
                ApplyImportUnit = Gui_ApplyImportUnit,
                ApplyPivot = Gui_ApplyPivot,
                PreviewScale = Gui_PreviewScale,
                Mirror = Gui_MirroredAndRecentered
            };
        }

        private void Gui_FinishedLoader(int id)
        {
            // Unity's overloaded bool check returns early when this component has already been
            // destroyed but the callback still fires.
            if (!this) return;

            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == id);

            // Finishing runs only for imports that neither failed nor were cancelled, and only
            // while CalnoDex is not being destroyed. Exceptions from listeners or from realignment
            // are logged here, so execution continues to the removal of the container below.
            try
            {
                var state = container.Arguments.State;
                if (state != CustomImportState.Failed &&
                    state != CustomImportState.Cancelled &&
                    !CalnoDex.IsDestroying)
                {
                    OnFinishedImport(container);
                }
            }
            catch (Exception e)
            {
                StringBuilder message = new StringBuilder();
                message.AppendLine("OnFinishedImportException");
                message.AppendLine("Error message: ");
                message.AppendLine(e.Message);
                Debug.LogError(message.ToString(), this);
                Debug.LogException(e);
            }

            DebugProgressOutput(container, LOADER_FINISED_MSG);

            // Once removed, the container no longer matches any lookup by id, so later preview
            // reverts and delete requests find nothing for this import.
            _progressContainers.Remove(container);
        }

        private void OnFinishedImport(CADImportProgressContainer container)
        {
            // Listeners get the container before any realignment. With a World pivot, the loaded
            // scene file container whose roots match this import's roots, in any order, is
            // realigned to the app world transform.
            ImportCompleted?.Invoke(this, container);

            if (container.PivotReference == ReferencePosition.World)
            {

                SceneFileContainer sceneFileContainer = _sceneManagementMediator.GetAllLoadedModelsContainers().FirstOrDefault(con => CompareIfListsAreEqual(con.Roots, container.Roots));
                Transform realignmentPoint = CalnoDex.AppWorldService.AppWorldTransform;
                _realignmentMediator.RealignObjectToReference(realignmentPoint, sceneFileContainer);
            }
        }
        /// <summary>
        /// Compares if the element of two lists are the same. Is not dependent on order.
        /// </summary>
        /// <typeparam name="T">Type of elements</typeparam>
        /// <param name="first">list 1</param>
        /// <param name="second">list2</param>
        /// <returns></returns>
        private bool CompareIfListsAreEqual<T>(IEnumerable<T> first, IEnumerable<T> second)
        {
            // Except works as a set difference, so order and duplicates are ignored: [A, B] and
            // [B, A, A] compare equal because both differences are empty.
            IEnumerable<T> newRoots = first.Except(second);
            IEnumerable<T> oldRoots = second.Except(first);
            bool areEqual = !newRoots.Any() && !oldRoots.Any();

            return areEqual;
        }
        private void Gui_ReleasedLoader(int id, Vector3 position, Quaternion rotation)
        {
            // Releasing the loader confirms the import, the same way the confirm button does.
            ConfirmImport(id);
        }

        private void Gui_DeleteObject(int id)
        {
            //Create cancel & confirm notification
            Action ConfirmDelete = () => NotificationButton_DeleteObjectConfirmed(id);
            Action CancelDelete = NotificationButton_DeleteObjectCancelled;

            // The shared confirmation container gets this id's callbacks right before the
            // notification is created.
            DeleteObjectConfirmationContainer.AssignCallbacksToButtons(ConfirmDelete, CancelDelete);
            _notificationService.CreateNotification(DeleteObjectConfirmationContainer);
        }

        private void NotificationButton_DeleteObjectCancelled()
        {
        }

        private void NotificationButton_DeleteObjectConfirmed(int id)
        {
            // A confirmed deletion takes the same path as the public DeleteObject, so the loader
            // is destroyed and ObjectImportDeleted is raised.
            DeleteObject(id);
        }

        public void DeleteObject(int id)
        {
            // The model is hidden, queued and confirmed first, so the scene pipeline finishes it
            // and can then delete it. The loader is destroyed afterwards, and listeners get the id
            // last.
            DeleteImportedObject(id);
            GUIElementGUIController.DestroyLoader(id);
            ObjectImportDeleted?.Invoke(this, id);
        }

        private void Gui_ImportConfirmed(int id)
        {
            ConfirmImport(id);
        }

        private void ConfirmImport(int id)
        {
            // Unknown ids do nothing. The extension's settings are written into the import
            // arguments first. With manipulation privilege, the final scale is then set at once,
            // without lerp or revert.
            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == id);
            if (container != null)
            {
                CADImportSettings settings = _cadFileImporter.GetImportSettingsByExtension(container.Arguments.File.Extension);
                container.Arguments.OverrideSettings(settings);
                if (container.HasManipulationPriviledge)
                {
                    SetObjectToScale(container, false, false);
                }

                // SetParent keeps the world position, rotation and scale by default. The size and
                // orientation built on RootTemp under the cube therefore carry over when the roots
                // move back to the parent recorded in Update.
                foreach (var root in container.Roots)
                    root.SetParent(container.RootParentInScene);

                HierarchyTree importedTree = container.Tree;
                ObjectImportConfirmed?.Invoke(this, importedTree);
            }
        }

        private void Gui_ImportCancelled(int id)
        {
        }
        private void Gui_PreviewScale(int id)
        {
            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == id);
            // The cube is hidden for the preview; RevertPreview shows it again after restoring the
            // scale.
            GUIElementGUIController.ShowLoadingCube(id, false);
            SetObjectToScale(container);
        }

        /// <summary>
        /// Computes a target scale for each root's parent, which is RootTemp after fitting, and
        /// applies it either lerped or at once. With revert set, the previous parent scales are
        /// recorded in root order and restored later by RevertPreview.
        /// </summary>
        private void SetObjectToScale(CADImportProgressContainer container, bool withLerp = true, bool revert = true)
        {
            List<Vector3> oldScales = new List<Vector3>();

            CADImportSettings settings = _cadFileImporter.GetImportSettingsByExtension(container.Arguments.File.Extension);

            // A scale index chosen in the GUI replaces the extension default.
            // ImportService_ImportStarted seeds this index from the user's settings, so it is
            // normally set.
            if (container.TemporaryImportScaleIndex is not null)
            {
                int index = container.TemporaryImportScaleIndex.Value;
                settings.Scale = _cadFileImporter.GetScaleByScaleIndex(index);
            }

            //preview scale is applied as the scale of the container list
            //ATTENTION: that is done on the parent of that container to not have the UI scale and position changed as well

            Vector3 currentScale = GUIElementGUIController.GetCubeByID(container.Arguments.ImportId).GetChildren().FirstOrDefault(x => x.gameObject.name == TEMP_ROOT_NAME).localScale;
            // Only the signs of currentScale are used below, so an axis that was mirrored stays
            // mirrored after scaling.
            var modelBounds = settings.Scale;
            var unitSettings = ImportUnitConverter.GetImportUnitToMeterScale(container.TemporaryImportUnitIndex);

            foreach (var root in container.Roots)
            {
                oldScales.Add(root.parent.localScale);
                // Reads the active GUI profile's cube scale, which divides the factor below.
                var bounds = _activeGUIContainer._GUIProfile.CubeScale;

                // A uniform factor comes from the configured scale vector's x divided by its y, or
                // 1 when y is 0. Example: x = 10 and y = 1 give 10 on every axis.
                var newScale = Vector3.one * (modelBounds.y == 0 ? 1f : modelBounds.x / modelBounds.y);
                var initialRootScale = root.localScale;
                // The root's own absolute scale is divided out per axis before the cube-scale
                // division. Example: a root scale of (2, 2, 2) turns 10 into 5.
                newScale = new Vector3(newScale.x / Mathf.Abs(initialRootScale.x), newScale.y / Mathf.Abs(initialRootScale.y), newScale.z / Mathf.Abs(initialRootScale.z));
                newScale = newScale / bounds;
                // Each axis is then multiplied by the unit-to-meter factor of the chosen import
                // unit and by the sign of RootTemp's current scale.
                var unitMultiplier = new Vector3(newScale.x * unitSettings.x * Math.Sign(currentScale.x), newScale.y * unitSettings.y * Math.Sign(currentScale.y), newScale.z * unitSettings.z * Math.Sign(currentScale.z));

                if (withLerp)
                    StartCoroutine(ScaleRoutine(root.parent, unitMultiplier, SCALE_LERP_DURATION));
                else
                    root.parent.localScale = unitMultiplier;
            }

            // Only previews revert; ConfirmImport passes false so the final scale stays.
            if (revert)
                StartCoroutine(RevertPreview(container.Arguments.ImportId, oldScales));
        }

        private IEnumerator ScaleRoutine(Transform transform, Vector3 targetScale, float duration)
        {
            Vector3 startScale = transform.localScale;
            // Interpolates from the start scale by the elapsed share of the duration. The loop
            // ends before the ratio reaches 1, so the last line snaps exactly to the target. At 60
            // frames per second a duration of 1 takes about 60 frames. A duration of 0 or less
            // skips the loop and sets the target at once.
            for (float timePassed = 0; timePassed < duration; timePassed += Time.deltaTime)
            {
                float ratio = timePassed / duration;
                transform.localScale = Vector3.Lerp(startScale, targetScale, ratio);
                yield return null;
            }

            transform.localScale = targetScale;
        }

        private IEnumerator RevertPreview(int id, List<Vector3> scaleRootParent, bool withLerp = true)
        {
            // The container is looked up again after the wait because Gui_FinishedLoader may have
            // removed it meanwhile. In that case nothing is restored, but the cube is still shown.
            yield return new WaitForSeconds(SCALE_PREVIEW_TOTAL_DURATION);

            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == id);
            if (container?.Roots != null)
            {
                // Roots are restored one after another, each lerp finishing before the next
                // begins. Index i matches the order in which SetObjectToScale recorded the old
                // scales.
                for (int i = 0; i < container.Roots.Count; i++)
                {
                    if (withLerp)
                        yield return ScaleRoutine(container.Roots[i].parent, scaleRootParent[i], SCALE_LERP_DURATION);
                    else
                        container.Roots[i].parent.localScale = scaleRootParent[i];
                }
            }

            // The short buffer is waited for only after lerped restores.
            if (withLerp)
                yield return new WaitForSeconds(CUBE_REENABLE_TIMING_BUFFER);

            //Reshow the cube and offset its position to the new scale
            GUIElementGUIController.ShowLoadingCube(id, true);
        }

        private void DeleteImportedObject(int id)
        {
            // The handler is subscribed and the id queued before the roots are hidden and
            // confirmed. That way SceneManagementMediator_ModelImportFinished can match the
            // finished-model report for this id.
            _sceneManagementMediator.ModelImportFinished += SceneManagementMediator_ModelImportFinished;
            _waitingToBeDeletedModelIndex.Add(id);
            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == id);
            if (container?.Roots != null)
            {
                foreach (var root in container.Roots)
                {
                    // Hiding the roots keeps the model out of view between confirmation and
                    // deletion.
                    root.gameObject.SetActive(false);
                }
            }

            ConfirmImport(id);
        }

        private void SceneManagementMediator_ModelImportFinished(SceneFileInfo sceneFileInfo)
        {
            // Only models queued by DeleteImportedObject are deleted. The id is then removed, so a
            // later report for it does nothing.
            if (_waitingToBeDeletedModelIndex.Contains(sceneFileInfo.LocalModelData.ImportID))
            {
                _sceneViewManager.DeleteModel(sceneFileInfo);
                _waitingToBeDeletedModelIndex.Remove(sceneFileInfo.LocalModelData.ImportID);
            }
        }
        private void Gui_ImportScaleApplied(KeyValuePair<int, int> kvp)
        {
            // The key is the import id and the value the scale dropdown index. The index is only
            // stored here and takes effect at the next preview or confirmation.
            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == kvp.Key);

            container.TemporaryImportScaleIndex = kvp.Value; //get scale in container and set it so that it is scaled temporarly for preview
        }

        private void Gui_UpVectorApplied(KeyValuePair<int, int> kvp)
        {
            //Get corresponding container from the list by importId (key)
            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == kvp.Key);

            // Set the new upVector on the container object
            UpVector modelUpVector = (UpVector)kvp.Value;
            // The rotation goes at once onto each root's parent, which is RootTemp after fitting.
            // It replaces the orientation the fit step took from the import settings, and the
            // chosen vector is then kept on the container.
            SetModelNewUpVectorRotation(modelUpVector, container.Roots);
            container.ModelUpVector = modelUpVector;
        }

        private static void SetModelNewUpVectorRotation(UpVector upVectorSetByUser, List<Transform> modelRoots)
        {
            // Each up vector maps to one fixed orientation, and every root parent gets that same
            // local rotation.
            Quaternion newRotation = TransformExtensions.GetOrientation(upVectorSetByUser);
            foreach (Transform t in modelRoots)
            {
                t.parent.localRotation = newRotation;
            }
        }

        private void Gui_ApplyImportUnit(KeyValuePair<int, int> kvp)
        {
            //Get corresponding container from the list by importId (key)
            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == kvp.Key);

            // Set the new import unit on the container object
            ImportUnit importUnit = (ImportUnit)kvp.Value;
            // The dropdown index is cast straight to ImportUnit, so the dropdown order follows the
            // enum order. SetObjectToScale reads this value for the unit-to-meter factor.
            container.TemporaryImportUnitIndex = importUnit;
        }


        private void Gui_ApplyPivot(KeyValuePair<int, int> kvp)
        {
            var container = _progressContainers.FirstOrDefault(c => c.Arguments.ImportId == kvp.Key);

            // The pivot is only stored here; OnFinishedImport realigns the model to the app world
            // transform when it is World.
            ReferencePosition referencePosition = (ReferencePosition)kvp.Value;

            container.PivotReference = referencePosition;
        }


        private void Gui_ClosedGui()
        {
            CloseGUI();
        }

        public override void CloseGUI()
        {
            // The base GUI closes before the controller closes its own GUI.
            base.CloseGUI();
            GUIElementGUIController.CloseGui();
        }
        #endregion

        #region ImportHelpers

        private void Update()
        {
            // With no running imports there is nothing to check.
            if (_progressContainers.Count == 0) return;

            //Destroy loaders for failed and canceled
            var failedContainers = _progressContainers.Where(c => c.Arguments.State == CustomImportState.Failed || c.Arguments.State == CustomImportState.Cancelled).ToArray();
            // Loaders of failed or cancelled imports are destroyed every frame for as long as
            // their containers stay in the list.
            foreach (var failedContainer in failedContainers)
            {
                GUIElementGUIController.DestroyLoader(failedContainer.Arguments.ImportId);
            }

            // Finish imported, initialized and visualized containers
            var container = _progressContainers.FirstOrDefault(c => c.ImportReady && c.TreeReady && c.VisualizerReady && c.SelectionReady && !c.ReadyToFinalize);
            // At most one container is finalized per frame. It must have finished the import,
            // tree, visualizer and selection stages, and ReadyToFinalize keeps it from being
            // picked again.
            if (container != null)
            {
                // Settings are written into the arguments here as well as in ConfirmImport.
                CADImportSettings settings = _cadFileImporter.GetImportSettingsByExtension(container.Arguments.File.Extension);
                container.Arguments.OverrideSettings(settings);
                Transform target = GUIElementGUIController.GetCubeByID(container.Arguments.ImportId);
                // The roots' current parent is recorded before fitting moves them under RootTemp,
                // so ConfirmImport can move them back there.
                container.RootParentInScene = container.Roots[0].parent;
                if (container.HasManipulationPriviledge)
                {
                    // Only imports granted manipulation privilege by ShouldShowLoadingCube are
                    // fitted into the cube; others stay where the import placed them.
                    FitObjectIntoTargetWithRootTemp(container, target, true);
                }
                GUIElementGUIController?.FinalizeProgress(container.Arguments.ImportId);

                container.ReadyToFinalize = true;

                // The layer changes start only after the GUI is finalized and the flag is set.
                StartCoroutine(ShowObjects(container.Roots));
            }
        }
        /// <summary>
        /// Aligns the passed list with the passed target in a rotation-independent manner.
        /// </summary>
        /// <param name="container">The list to move and scale</param>
        /// <param name="target">The Transform that serves as target</param>
        /// <param name="useSettingsOrientation">set true if the orientation reset should be done relative to the settings - Orientation otherwise relative to spawn point</param>

        private void FitObjectIntoTargetWithRootTemp(CADImportProgressContainer container, Transform target, bool useSettingsOrientation)
        {
            // Roots are detached to world space and their rotation reset, so their renderer bounds
            // are measured along the model's own axes.
            foreach (Transform t in container.Roots)
            {
                t.SetParent(null, true);
                t.localRotation = Quaternion.identity;
            }

            // targetBounds is measured from the model's roots and bounds from the cube.
            Bounds targetBounds = GetBounds(container.Roots);
            Bounds bounds = GetBounds(new List<Transform>() { target });

            // A RootTemp already under the cube is reused and keeps its current scale; otherwise a
            // new one is created in world space.
            Transform temporaryRoot = target.GetChildren().FirstOrDefault(x => x.gameObject.name == TEMP_ROOT_NAME);
            GameObject rootTemp;
            if (temporaryRoot)
            {
                rootTemp = temporaryRoot.gameObject;
            }
            else
            {
                rootTemp = new GameObject(TEMP_ROOT_NAME);
            }//we use this so the parent - child hierarchy dealing remains
            // RootTemp is placed at the model's center before the roots are parented to it. The
            // roots then keep their offsets around that center, so zeroing RootTemp's local
            // position later centers the model in the cube.
            rootTemp.transform.position = targetBounds.center;

            foreach (Transform t in container.Roots)
            {
                t.SetParent(rootTemp.transform, true);
                t.localRotation = Quaternion.identity;
            }

            Quaternion rotation = Quaternion.identity;
            // Assigning parent keeps RootTemp's world pose. The settings orientation and a zero
            // local position are then applied relative to the cube.
            rootTemp.transform.parent = target;

            if (useSettingsOrientation)
            {
                rotation = _cadFileImporter.GetImportSettingsByExtension(container.Arguments.File.Extension).Orientation;
                rootTemp.transform.localRotation = Quaternion.identity * rotation;
            }

            rootTemp.transform.localPosition = Vector3.zero;

            //distance between inner sides = desired size = cube size
            float s1 = (bounds.extents.x / targetBounds.extents.x) * _cubeFillMultiplier;
            float s2 = (bounds.extents.y / targetBounds.extents.y) * _cubeFillMultiplier;
            float s3 = (bounds.extents.z / targetBounds.extents.z) * _cubeFillMultiplier;

            float s4 = (bounds.extents.x / targetBounds.extents.y) * _cubeFillMultiplier;
            float s5 = (bounds.extents.y / targetBounds.extents.z) * _cubeFillMultiplier;
            float s6 = (bounds.extents.z / targetBounds.extents.x) * _cubeFillMultiplier;

            float s7 = (bounds.extents.x / targetBounds.extents.z) * _cubeFillMultiplier;
            float s8 = (bounds.extents.y / targetBounds.extents.x) * _cubeFillMultiplier;
            float s9 = (bounds.extents.z / targetBounds.extents.y) * _cubeFillMultiplier;

            // The nine ratios pair every cube extent with every model extent, each times the fill
            // multiplier. Taking the minimum makes the model fit however its axes later line up
            // with the cube's. Example: cube extents (0.5, 0.5, 0.5) and model extents (2, 1, 0.5)
            // give ratios from 0.25 to 1, so the factor is 0.25 × 0.7 = 0.175.
            float scaleFactor = Mathf.Min(s1, s2, s3, s4, s5, s6, s7, s8, s9);

            // The factor multiplies the existing local scale, so a reused RootTemp compounds with
            // its previous scale.
            rootTemp.transform.localScale *= scaleFactor;
        }

        private Bounds GetBounds(IEnumerable<Transform> roots)
        {
            List<Renderer> renderers = new List<Renderer>();
            foreach (Transform root in roots)
            {
                // Inactive children are included, so hidden parts still count toward the size.
                Renderer[] renderersResult = root.GetComponentsInChildren<Renderer>(true);
                renderers.AddRange(renderersResult);
            }
            // Starting from the first renderer avoids growing a zero-size box placed at the
            // origin. With no renderers this index throws, but
            // ImportService_ImportCompletedSuccessfully never sets Roots for an import without
            // renderers.
            Bounds modelBounds = renderers[0].bounds;
            if (renderers.Count > 1)
            {
                //first renderer is used to calculate size because am empty bound is 0,0,0 and cannot be grown
                for (int i = 1; i < renderers.Count; i++)
                {
                    // Encapsulate grows the box to hold each further renderer's world-space
                    // bounds.
                    modelBounds.Encapsulate(renderers[i].bounds);
                }
            }
            return modelBounds;
        }

        private IEnumerator ShowObjects(IEnumerable<Transform> roots)
        {
            List<Transform> transforms = new List<Transform>();
            List<Renderer> renderers = new List<Renderer>();

            foreach (Transform root in roots)
            {
                // Inactive children are collected as well.
                transforms.AddRange(root.GetComponentsInChildren<Transform>(true));
                renderers.AddRange(root.GetComponentsInChildren<Renderer>(true));
            }

            Transform[] rendererTransforms = renderers.Select(renderer => renderer.transform).ToArray();
            // Transforms that carry a renderer are removed from the full list so they can be
            // switched gradually below.
            transforms = transforms.Except(rendererTransforms).ToList();

            //All objects that have no own renderer -> set them at once
            foreach (Transform rendererTransform in transforms)
            {
                rendererTransform.gameObject.layer = (int)ImportDoneLayer;
            }
            // One fixed step passes between the objects without renderers and the first renderer.
            yield return new WaitForFixedUpdate();

            //Layer of renderers
            //Delay show of objects with renderers over the pop in time based on how many renderers there are
            float fixedDeltaTime = Time.fixedDeltaTime;
            int count = rendererTransforms.Length;
            // This is the number of renderers per fixed step that makes them all finish within
            // PopInTime. Example: PopInTime 3 s and fixedDeltaTime 0.02 s give 150 steps; 600
            // renderers give 4, so a wait happens at i = 0, 4, 8 and so on, about 150 waits. With
            // fewer than 150 renderers the integer division yields 0 and every renderer waits one
            // step, so 100 renderers take 2 s.
            int targetAmountPerFrame = (int)(count / (PopInTime / fixedDeltaTime));
            for (int i = 0; i < count; i++)
            {
                Transform rendererTransform = rendererTransforms[i];
                // A destroyed transform ends the reveal, and any later renderers keep their old
                // layer.
                if (!rendererTransform) break;
                rendererTransform.gameObject.layer = (int)ImportDoneLayer;

                if (targetAmountPerFrame > 0) //Is the amount per frame lower then max i than make a wait frame
                {
                    if (i % targetAmountPerFrame == 0)
                    {
                        yield return new WaitForFixedUpdate();
                    }
                }
                else
                {
                    yield return new WaitForFixedUpdate();
                }
            }
        }
        #endregion

        #region DebugHelper_FOrControllerUpdate
        //Calls controller top update the progress properly
        private void GuiControllerUpdateProgress(int id, string key, CADImportProgressContainer container)
        {
            if (container.SupportsARESImportProfile)
            {
                LocalizedString str = null;

                if (str != null)
                {
                    GUIElementGUIController?.UpdateProgressValue(id, container.CompleteProgress, str);
                    return;
                }
            }
            GUIElementGUIController?.UpdateProgressValue(id, container.CompleteProgress, null);
        }

        private void DebugProgressOutput(CADImportProgressContainer progressContainer, string step)
        {
            // Progress is turned into a whole percentage, and only multiples of 10 are recorded:
            // 0.37 gives 37 and returns, 0.4 gives 40.
            int value = (int)(progressContainer.CompleteProgress * 100);

            //Used to show progress each 10%
            if (value % 10 != 0) return;

            // The same step at the same percentage is recorded only once; a new step or a new tens
            // value overwrites both fields.
            if (Mathf.Approximately(progressContainer.DebugValueReached, value) && step.Equals(progressContainer.DebugStepReached)) return;

            progressContainer.DebugValueReached = value;
            progressContainer.DebugStepReached = step;
        }
        #endregion

        #region ImportService

        //Set container with fileargs and start progress bar, progress done through import
        private void ImportService_ImportStarted(object sender, FileImportEventArgs args)
        {
            //Create the container
            var container = new CADImportProgressContainer(args);
            // Complete-progress changes come back through this handler, which forwards them to the
            // scene file.
            container.OnCompleteProgressUpdate += CadimportProgressContainer_CompletedProgressUpdate;
            _progressContainers.Add(container);
            // ImportProgress starts at 0 before any GUI or event work.
            container.ImportProgress = 0;

            DebugProgressOutput(container, IMPORT_STARTED_MSG);

            // Dropdown labels and the user's saved selections for this extension feed the GUI's
            // settings panel; the spawn position starts at the first entry.
            GetValueFromSettings(args.File.Extension, out int scaleSelectedIndex, out List<string> scaleIDs, out int upVectorSelectedIndex, out List<string> upVectorIDs, out List<string> importUnitsIDs, out int importUnitsSelectedIndex);
            var settingsProps = new ImportSettingProps()
            {
                ImportId = args.ImportId,
                ScaleIds = scaleIDs,
                ScaleSelectedIndex = scaleSelectedIndex,
                UpVectorIds = upVectorIDs,
                UpVectorSelectedIndex = upVectorSelectedIndex,
                ImportUnitIds = importUnitsIDs,
                ObjectPositionIds = GetObjectSpawnPositionIds(),
                ObjectPositionIndex = 0,
                ImportUnitSelectedIndex = importUnitsSelectedIndex
            };

            GUIElementGUIController?.InitializeProgress(settingsProps);
            // The saved scale and unit become the preview defaults, so SetObjectToScale works
            // before the user touches the dropdowns. The unit index is cast directly to
            // ImportUnit.
            container.TemporaryImportScaleIndex = scaleSelectedIndex;
            container.TemporaryImportUnitIndex = (ImportUnit)importUnitsSelectedIndex;

            // A cube requested with true before this container existed is shown now and its
            // request cleared; a false request stays stored.
            if (_manipulationPrivilegeDelayed.ContainsKey(args.ImportId) && _manipulationPrivilegeDelayed[args.ImportId])
                if (ShouldShowLoadingCube(args.ImportId))
                    _manipulationPrivilegeDelayed.Remove(args.ImportId);

            // Listeners get the container only after it is in the list and its GUI has been
            // initialized.
            OnImportProgressFeedbackCreated?.Invoke(this, container);
            GUIElementGUIController?.UpdateProgressValue(args.ImportId, 0, CreationStates.Import);
        }

        private List<string> GetObjectSpawnPositionIds()
        {
            List<string> ids = new List<string>();
            foreach (var position in _objectPositionIds)
            {
                // GetLocalizedString resolves each label in the locale that is current at call
                // time.
                ids.Add(position.GetLocalizedString());
            }
            return ids;
        }

        /// <summary>
        /// is called at the end to update the hover profile - complete progress includes everything
        /// </summary>
        /// <param name="container">The importprogress containers, the id matches the import id</param>
        private void CadimportProgressContainer_CompletedProgressUpdate(CADImportProgressContainer container)
        {
            // Only imports already registered as scene files receive progress; the others are
            // skipped.
            if (_sceneRegistry.GetSceneFileByLocalImportId(container.Arguments.ImportId, out var sceneFile))
            {
                sceneFile.UpdateImportProgress(container.CompleteProgress);
            }
        }

        /// <summary>
        /// Get the values of the preferences of the user
        /// </summary>
        /// <param name="fileExtension">The file extension of that will be imported</param>
        /// <param name="scaleSelectedIndex">The current scale selected by the user</param>
        /// <param name="scaleIDs">A list of the items in the dropdown of the scale</param>
        /// <param name="upVectorSelectedIndex">The current upvector selected by the user</param>
        /// <param name="upVectorIDs">A list of the items in the dropdown of the up vector</param>
        /// <param name="importUnitsIDs">A list of the items in the import unit</param>
        /// <param name="importUnitsSelectedIndex">The import unit selected by the user</param>
        private void GetValueFromSettings(string fileExtension, out int scaleSelectedIndex, out List<string> scaleIDs, out int upVectorSelectedIndex, out List<string> upVectorIDs, out List<string> importUnitsIDs, out int importUnitsSelectedIndex)
        {
            // Each format has its own keys, and all three settings read below belong to the
            // "Import" category.
            GetSettingsKeysForFileType(fileExtension, out string keyScale, out string keyUpVector, out string importUnit);

            _settingsManager.GetSettingsContainer(SETTINGS_CATEGORY, out ICategorySettingsContainer settingsContainer);

            //Scale
            var scale = settingsContainer.SettingsRaw[keyScale] as ARESSettingsItem;
            // The scale and up-vector lists use each dropdown item's plain Text.
            var scaleIds = new List<string>();
            foreach (var scaleItem in scale.EnumValue.DropDownItems)
            {
                scaleIds.Add(scaleItem.Text);
            }
            scaleIDs = scaleIds;

            //Up vector
            var upVector = settingsContainer.SettingsRaw[keyUpVector] as ARESSettingsItem;
            var upVectorIds = new List<string>();
            foreach (var scaleItem in upVector.EnumValue.DropDownItems)
            {
                upVectorIds.Add(scaleItem.Text);
            }

            upVectorIDs = upVectorIds;

            //Import unit
            var importUnitItem = settingsContainer.SettingsRaw[importUnit] as ARESSettingsItem;

            var importUnitIds = new List<string>();

            // Import unit labels use the localized string when the item is flagged for it, and its
            // Text otherwise.
            foreach (var scaleItem in importUnitItem.EnumValue.DropDownItems)
            {
                string id;
                if (scaleItem.UseLocaID)
                    id = scaleItem.LocalizedString.GetLocalizedString();
                else
                    id = scaleItem.Text;

                importUnitIds.Add(id);
            }

            importUnitsIDs = importUnitIds;

            //Set the indexes from selection on settings
            _settingsManager.GetSettings(SETTINGS_CATEGORY, keyScale, out scaleSelectedIndex);
            _settingsManager.GetSettings(SETTINGS_CATEGORY, keyUpVector, out upVectorSelectedIndex);
            _settingsManager.GetSettings(SETTINGS_CATEGORY, importUnit, out importUnitsSelectedIndex);
        }

        /// <summary>
        /// Get the key of the items in the preferences for the respective file extension
        /// </summary>
        /// <param name="fileExtension">The file extension</param>
        /// <param name="keyScale">the key of the scale preferences in the preferences for this file extension</param>
        /// <param name="keyUpVector">the key of the up vector preferences in the preferences for this file extension</param>
        /// <param name="importUnit">the key of the import unit preferences in the preferences for this file extension</param>
        private void GetSettingsKeysForFileType(string fileExtension, out string keyScale, out string keyUpVector, out string importUnit)
        {
            // Matching is exact and case-sensitive: ".CATPart" matches, but ".catpart" or ".STEP"
            // fall to the Default keys. Several extensions share one family of keys; for example
            // ".stp" and ".step" both read the STEP settings.
            switch (fileExtension)
            {
                case ".peldevik":
                case ".hlcad":
                    keyScale = "HLCADScale";
                    keyUpVector = "HLCADUpVector";
                    importUnit = "HLCADImportUnit";
                    break;
                case ".gltf":
                case ".glb":
                    keyScale = "GLTFScale";
                    keyUpVector = "GLTFUpVector";
                    importUnit = "GLTFImportUnit";
                    break;
                case ".jt":
                    keyScale = "JTScale";
                    keyUpVector = "JTUpVector";
                    importUnit = "JTImportUnit";
                    break;
                case ".obj":
                    keyScale = "OBJScale";
                    keyUpVector = "OBJUpVector";
                    importUnit = "OBJImportUnit";
                    break;
                case ".fbx":
                    keyScale = "FBXScale";
                    keyUpVector = "FBXUpVector";
                    importUnit = "FBXImportUnit";
                    break;
                case ".CATPart":
                case ".CATProduct":
                    keyScale = "CATIAV5Scale";
                    keyUpVector = "CATIAV5UpVector";
                    importUnit = "CATIAV5ImportUnit";
                    break;
                case ".ipt":
                case ".iam":
                    keyScale = "INVENTORScale";
                    keyUpVector = "INVENTORUpVector";
                    importUnit = "INVENTORImportUnit";
                    break;
                case ".prt":
                    keyScale = "PRTScale";
                    keyUpVector = "PRTUpVector";
                    importUnit = "PRTImportUnit";
                    break;
                case ".asm":
                case ".par":
                case ".psm":
                    keyScale = "SOLIDEDGEScale";
                    keyUpVector = "SOLIDEDGEUpVector";
                    importUnit = "SOLIDEDGEImportUnit";
                    break;
                case ".sldprt":
                case ".sldasm":
                    keyScale = "SOLIDWORKSScale";
                    keyUpVector = "SOLIDWORKSUpVector";
                    importUnit = "SOLIDWORKSImportUnit";
                    break;
                case ".step":
                case ".stp":
                    keyScale = "STEPScale";
                    keyUpVector = "STEPUpVector";
                    importUnit = "STEPImportUnit";
                    break;
                case ".stl":
                    keyScale = "STLScale";
                    keyUpVector = "STLUpVector";
                    importUnit = "STLImportUnit";
                    break;
                case ".usd":
                    keyScale = "USDScale";
                    keyUpVector = "USDUpVector";
                    importUnit = "USDImportUnit";
                    break;
                case ".assetbundle":
                case ".manifest":
                    keyScale = "AssetBundleScale";
                    keyUpVector = "AssetBundleUpVector";
                    importUnit = "AssetBundleImportUnit";
                    break;
                default:
                    keyScale = "DefaultScale";
                    keyUpVector = "DefaultUpVector";
                    importUnit = "DefaultImportUnit";
                    break;
            }
        }

        //Id of import sending progress (prefab with load circle)
        private void ImportService_ImportProgress(object sender, FileImportEventArgs args)
        {
            // Progress counts only for a known id whose import is in the Importing state. Values
            // above 1 are dropped, leaving the last accepted value.
            var container = _progressContainers.FirstOrDefault(container => container.Arguments.ImportId == args.ImportId);
            if (container == null) return;

            if (args.State != CustomImportState.Importing) return;

            if (args.Progress <= 1f)
            {
                container.ImportProgress = args.Progress;
            }


            //Debug/helper for progress steps
            DebugProgressOutput(container, IMPORT_PROGRESS_MSG);

            // The internal state identifier and the updated complete progress go to the GUI update
            // helper.
            GuiControllerUpdateProgress(container.Arguments.ImportId, args.CurrentInternalStateIdentifier, container);
        }

        //Sets root gameobjects to container -> proper import without errors
        private void ImportService_ImportCompletedSuccessfully(object sender, FileImportEventArgs args)
        {
            CalnoDex.DebugLog("Import completed successfully", sender: this);
            var container = _progressContainers.FirstOrDefault(container => container.Arguments.ImportId == args.ImportId);
            if (container == null) return;

            List<Transform> transforms = new List<Transform>();
            List<Renderer> renderers = new List<Renderer>();
            foreach (var gameObject in args.RootGameObjects)
            {
                // GetComponentsInChildren without the include-inactive flag skips inactive
                // objects, so only active renderers decide whether the file is valid.
                transforms.AddRange(gameObject.GetComponentsInChildren<Transform>());
                renderers.AddRange(gameObject.GetComponentsInChildren<Renderer>());
            }

            // An import with no active renderer is treated as an invalid file: progress returns to
            // 0, a notification appears and Roots stays unset. No later tree, visualizer or
            // selection event can then match this container, and Update never finalizes it.
            if (renderers.Count == 0)
            {
                container.ImportProgress = 0;
                GUIElementGUIController?.UpdateProgressValue(container.Arguments.ImportId, container.CompleteProgress, CreationStates.Import);
                _notificationService.CreateNotification(_fileNotValidNotificationContainer);
                return;
            }


            // update SourceImportStates
            var sourceImportState = new SourceImportStates(transforms, renderers);
            // The source import state is recorded on the registered scene file before Roots is
            // set.
            int localID = container.Arguments.ImportId;
            if (_sceneRegistry.GetSceneFileByLocalImportId(localID, out var sceneFile))
            {
                sceneFile.UpdateSourceImportState(sourceImportState);
            }

            //Debug/helper for progress steps
            DebugProgressOutput(container, IMPORT_COMPLETED_MSG);

            // Setting Roots is what lets the hierarchy, visualizer and selection events find this
            // container by its root set.
            container.Roots = CreateTransformListFromGameObjectList(args.RootGameObjects);
            container.ImportProgress = 1;
            GUIElementGUIController?.UpdateProgressValue(container.Arguments.ImportId, container.CompleteProgress, CreationStates.Import);
        }

        private void ImportService_ImportFailed(object sender, FileImportEventArgs e)
        {
            if (e.Exceptions != null)
            {
                // AggregateException.Handle rethrows only exceptions for which the predicate
                // returns false; every branch here returns true, so nothing is rethrown. A
                // NotSupportedException raises the unsupported-version notice, an ImportException
                // gets no notice here, and anything else is logged.
                e.Exceptions.Handle(ex =>
                {
                    if (ex is NotSupportedException)
                    {
                        _notificationService.CreateNotification(_importFailedUnsupportedJtVersionContainer);
                        return true;
                    }
                    if (ex is ImportException)
                    {
                        // Handled in progress container and gui
                        return true;
                    }
                    Debug.LogException(ex);
                    return true;
                });
            }
            else
            {
                // Without exceptions, a general failure notice names the file.
                _importFailedAcknowledgementContainer.DynamicBodyParameters = new[] { e.File.DisplayName };
                _notificationService.CreateNotification(_importFailedAcknowledgementContainer);
            }

            // Listeners are told about the failure in both cases.
            OnFileImportFailed?.Invoke(this, e);
        }

        private void ImportService_ImportCanceled(object sender, FileImportEventArgs e)
        {
            Debug.LogError($"IMPORT WAS CANCELED - TODO: NOTIFICATION ?");
            // A cancellation only logs and notifies listeners here.
            OnFileImportCanceled?.Invoke(this, e);
        }
        #endregion

        #region Hierarchy
        private void HierarchyService_TreeCreated(BaseTreeEventArgs args)
        {
            // The tree's roots are compared as a set of model nodes against each container's
            // roots, so their order does not matter.
            var roots = args.Roots.Select(element => element.ModelNode).ToArray();
            var container = _progressContainers.FirstOrDefault(container => CompareTransformLists(container.Roots, roots));
            if (container == null) return;

            // Storing the tree is what lets the Initialized and Ready handlers find this
            // container.
            container.Tree = args.HierarchyTree;
            container.TreeProgress = CUBE_REENABLE_TIMING_BUFFER;

            DebugProgressOutput(container, TREE_CREATED_MSG);

            GUIElementGUIController?.UpdateProgressValue(container.Arguments.ImportId, container.CompleteProgress, CreationStates.TreeCreation);
        }

        private void HierarchyService_TreeInitialized(BaseTreeEventArgs args)
        {
            var container = _progressContainers.FirstOrDefault(container => container.Tree == args.HierarchyTree);
            if (container == null) return;
            // Tree initialization counts as 0.6 of the tree stage.
            container.TreeProgress = 0.6f;

            DebugProgressOutput(container, TREE_INITIALIZED_MSG);

            GUIElementGUIController?.UpdateProgressValue(container.Arguments.ImportId, container.CompleteProgress, CreationStates.TreeInitialization);
        }

        private void HierarchyService_TreeReady(BaseTreeEventArgs args)
        {
            var container = _progressContainers.FirstOrDefault(container => container.Tree == args.HierarchyTree);
            if (container == null) return;

            container.TreeProgress = 1;

            DebugProgressOutput(container, TREE_READY_MSG);

            GUIElementGUIController?.UpdateProgressValue(container.Arguments.ImportId, container.CompleteProgress, CreationStates.TreeReady);
            var localImportID = container.Arguments.ImportId;
            if (_sceneRegistry.GetSceneFileByLocalImportId(localImportID, out var sceneFile))
            {
                // The finished tree is stored on the matching scene file, if one is registered.
                sceneFile.SetTreeInfo(args.HierarchyTree);
            }
        }

        private void Visualizer_ModeInitializationFinished(object sender, List<Transform> transforms)
        {
            // The visualized transforms must equal the container's roots as a set.
            var container = _progressContainers.FirstOrDefault(container => CompareTransformLists(container.Roots, transforms));
            if (container == null) return;

            container.VisualizerProgress = 1;

            DebugProgressOutput(container, VISUALIZATION_MODE_INIT_FINISHED_MSG);

            GUIElementGUIController?.UpdateProgressValue(container.Arguments.ImportId, container.CompleteProgress, CreationStates.VisualizerReady);
        }

        private void SelectionService_SelectionPreparationProgress(object sender, SelectionPreparationEventArgs e)
        {
            var container = _progressContainers.FirstOrDefault(container => CompareTransformLists(container.Roots, e.PreparedObjects));
            if (container == null) return;

            // A done event sets the selection stage to 1 and shows ReadyToApply, the last
            // condition Update needs. Otherwise the reported fraction is shown as selection
            // initialization.
            if (e.isDone)
            {
                container.SelectionProgress = 1;

                DebugProgressOutput(container, PREPARE_SELECTION_FINISHED_MSG);

                GUIElementGUIController?.UpdateProgressValue(container.Arguments.ImportId, container.CompleteProgress, CreationStates.ReadyToApply);
            }
            else
            {
                container.SelectionProgress = e.Progress;

                DebugProgressOutput(container, PROGRESS_PREPARE_SELECTION_MSG);

                GUIElementGUIController?.UpdateProgressValue(container.Arguments.ImportId, container.CompleteProgress, CreationStates.SelectionInitialization);
            }
        }
        #endregion

        #region HelperFunctions
        private bool CompareTransformLists(IList<Transform> transforms1, IList<Transform> transforms2)
        {
            // A null on either side never matches, which keeps containers without Roots out of
            // every root-based lookup.
            if (transforms1 == null || transforms2 == null) return false;

            // Set differences ignore order and duplicates: [A, B] equals [B, A, A], while [A, B]
            // and [A] differ because B remains.
            var newRoots = transforms1.Except(transforms2);
            var oldRoots = transforms2.Except(transforms1);
            bool areEqual = !newRoots.Any() && !oldRoots.Any();

            return areEqual;
        }

        private List<Transform> CreateTransformListFromGameObjectList(IEnumerable<GameObject> objects)
        {
            // Keeps the order of the root game objects, which RevertPreview and SetObjectToScale
            // rely on when pairing roots with saved scales.
            return objects.Select(obj => obj.transform).ToList();
        }

        #endregion
    }
}
