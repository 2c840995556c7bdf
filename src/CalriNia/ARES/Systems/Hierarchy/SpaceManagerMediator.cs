/*
 * Connects the space manager GUI to the hierarchy, scene management, selection, manipulation and
 * multi-user services, and keeps one list model per tree shown in the GUI. Initialize must run
 * first: it builds the GUI controller, resolves the services and subscribes to hierarchy and
 * scene-file events. The space-root tree gets its model when it reports ready. Model trees taken
 * out of the space get their own models, and those models are dropped again when the trees are put
 * back. The realign part snapshots a model's transform, runs image-tracking realignment, snapshots
 * the result and logs an undo action; in a session, remote calls let clients take matching
 * snapshots. The lookup methods at the end search every tree model.
 */
namespace CalriNia.ARES.Systems.Hierarchy
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using CalriNia.ARES.Systems.AppWorldManager;
    using CalriNia.ARES.Systems.ContentCreation.Measurement;
    using CalriNia.ARES.Systems.HandToolVisualizer;
    using CalriNia.ARES.Systems.LicenseManagement;
    using CalriNia.ARES.Systems.MultiUser.HierarchySync;
    using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
    using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
    using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Licensing;
    using CalriNia.ARES.Systems.ObjectInteraction.Selection;
    using CalriNia.ARES.Systems.SceneManagement;
    using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
    using CalriNia.ARES.Systems.Tools.HandCapture;
    using CalriNia.ARES.Systems.UserActionsHistory;
    using CalriNia.VeldeLin.Core.Application;
    using CalriNia.VeldeLin.Core.GUI;
    using CalriNia.VeldeLin.Core.Mediators;
    using CalriNia.VeldeLin.Core.Services;
    using CalriNia.VeldeLin.Definitions.GeneralImportService;
    using CalriNia.VeldeLin.Definitions.HierarchyService;
    using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
    using CalriNia.Services.HierarchyService;
    using CalriNia.Services.MultiUser;
    using JetBrains.Annotations;
    using UnityEngine;
    using UtilityBox;
    using Zenject;

    public partial class SpaceManagerMediator : BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Passed to InitializeGuiParameters, which picks a container from this list and produces
        /// the GUI controller that the rest of the mediator drives.
        /// </summary>
        [SerializeField]
        private List<SpaceManagerGuiContainer> _GUIContainers = new List<SpaceManagerGuiContainer>();

        /// <summary>
        /// Holds the space-root tree's model plus one model per model tree removed from the space;
        /// CheckIfAnyModelNotInSpace relies on the count.
        /// </summary>
        private readonly List<TreeElementsModel> _treeModels = new();

        [Inject]
        public AnnotationManager AnnotationManager { get; }

        /// <summary>
        /// Created in Initialize and null before it, like LockElementManager and
        /// ListActionsHandler.
        /// </summary>
        public DropToFloorManager DropToFloorManager { get; private set; }

        [Inject]
        public HandCapturePanelGUIMediator HandCapturePanelGUIMediator { get; }

        [Inject]
        public MeshCollisionVisualMediator MeshCollisionVisualMediator { get; }

        [Inject]
        public MeasurementPanelMediator MeasurementPanelMediator { get; }

        public SpaceManagerGuiController SpaceManagerGuiController => _spaceManagerGuiController;

        public IHierarchyService HierarchyService => _hierarchyService;

        public MultiUserService MultiUserService => _multiUserService;

        public ICalriNiaSelectionService SelectionService => _selectionService;

        public ICalriNiaManipulationService ManipulationService => _manipulationService;

        public AppWorldManager AppWorldManager => _appWorldManager;

        public SelectionPanelMediator SelectionPanelMediator => _selectionPanelMediator;

        public LockElementManager LockElementManager { get; private set; }

        public HierarchySynchronizationMediator HierarchySynchronizationMediator =>
            _hierarchySynchronizationMediator;

        /// <summary>
        /// Set to true only as the last step of Initialize, after the managers and list handler
        /// exist.
        /// </summary>
        public bool IsInitialize { get; private set; }

        public ImageTrackingHandler ImageTrackingHandler => _imageTrackingHandler;

        public IReadOnlyList<TreeElementsModel> TreeModels => _treeModels;

        public DropToFloorSynchronisation DropToFloorSynchronisation => _dropToFloorSynchronisation;

        public SpaceManagerListActionsHandler ListActionsHandler { get; private set; }

        public ManipulationPanelMediator ManipulationPanelMediator => _manipulationPanelMediator;

        public SceneManagementMediator SceneManagementMediator => _sceneManagementMediator;

        public SceneViewManager SceneViewManager => _sceneViewManager;

        public UndoRedoMediator UndoRedoMediator => _undoRedoMediator;

        public HierarchyTree SpaceRootTree { get; private set; }

        public LicensingService LicensingManagement => _licensingManagement;

        public VisionLibLicenseProvider VisionLibLicenseProvider => _visionLibLicenseProvider;

        /// <summary>
        /// Recomputed on each read from the current model list.
        /// </summary>
        public bool IsAnyModelNotInSpace => CheckIfAnyModelNotInSpace();

        /// <summary>
        /// Null until the first SceneFilesChanged event; afterwards it holds the list filtered by
        /// FilterFilesIfInDemo.
        /// </summary>
        public List<SceneFileInfo> NonConfirmedFiles { get; private set; }

        /// <summary>
        /// Check if there are any models not parented to the space
        /// </summary>
        private bool CheckIfAnyModelNotInSpace()
        {
            // The count includes the space-root model, so a space root plus one removed model tree
            // gives 2 and true, while the space root alone gives 1 and false.
            return _treeModels.Count > 1;
        }

        [Header("Mediators")] [SerializeField] private UndoRedoMediator _undoRedoMediator;

        [SerializeField] private DropToFloorSynchronisation _dropToFloorSynchronisation;
        [SerializeField] private ImageTrackingHandler _imageTrackingHandler;
        [SerializeField] private RealignmentMediator _realignmentMediator;

        [SerializeField] private SceneManagementMediator _sceneManagementMediator;

        [SerializeField] private SelectionPanelMediator _selectionPanelMediator;

        [SerializeField] private ManipulationPanelMediator _manipulationPanelMediator;

        [SerializeField] private SceneViewManager _sceneViewManager;

        [SerializeField] private HierarchySynchronizationMediator _hierarchySynchronizationMediator;

        [SerializeField] private AppWorldManager _appWorldManager;

        [Inject] private VisionLibLicenseProvider _visionLibLicenseProvider;

        [Inject] private LicensingService _licensingManagement;
        private SpaceManagerGuiController _spaceManagerGuiController;
        private IHierarchyService _hierarchyService;
        private ICalriNiaSelectionService _selectionService;
        private MultiUserService _multiUserService;
        private ICalriNiaManipulationService _manipulationService;
        private ICalriNiaNotificationService _notificationService;

        /// <summary>
        /// Only the close action is wired to this mediator.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions()
        {
            return new CalriNiaGUIActions
            {
                CloseGUI = CloseGUI
            };
        }

        /// <summary>
        /// The order matters: the controller must exist before the list handler is built from it,
        /// and services must be resolved before RegisterEvents uses the hierarchy service.
        /// </summary>
        public override void Initialize()
        {
            // Only the controller is kept; the chosen container and its GUI actions are discarded.
            InitializeGuiParameters(
                _GUIContainers,
                out SpaceManagerGuiContainer _,
                out CalriNiaGUIActions _,
                out _spaceManagerGuiController);

            InitializeServices();

            RegisterEvents();

            // These managers receive this mediator and are built after the services, so they can
            // reach the services through its properties.
            DropToFloorManager = new DropToFloorManager(this);
            LockElementManager = new LockElementManager(this);

            ListActionsHandler = new SpaceManagerListActionsHandler(_spaceManagerGuiController, this);

            IsInitialize = true;
        }

        private void InitializeServices()
        {
            // Each service is fetched from the CalnoDex locator once per Initialize call and
            // cached in a field.
            _hierarchyService = CalnoDex.GetService<IHierarchyService>();
            _selectionService = CalnoDex.GetService<ICalriNiaSelectionService>();
            // Direct cast: a different ICalriNiaMultiUserService implementation throws
            // InvalidCastException here.
            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            _notificationService = CalnoDex.GetService<ICalriNiaNotificationService>();
            _manipulationService = CalnoDex.GetService<ICalriNiaManipulationService>();
        }

        private void RegisterEvents()
        {
            // TreeReady is raised for every tree type; the handler decides which trees get a
            // model.
            _hierarchyService.Register(HierarchyStatus.TreeReady, HierarchyService_TreeReady);
            _hierarchyService.Register(HierarchyStatus.TreeBeforeDestroyed, HierarchyService_BeforeTreeDestroyed);
            _hierarchyService.SpaceRootTreeUpdated += HierarchyService_SpaceRootTreeUpdated;
            _sceneManagementMediator.SceneFilesChanged += SceneManagementMediator_SceneFileChanged;
        }

        /// <summary>
        /// Updates the gui when the scene changed 
        /// </summary>
        private void SceneManagementMediator_SceneFileChanged(object sender, IReadOnlyList<SceneFileInfo> args)
        {
            // The filtered list replaces the previous one in full rather than being merged with
            // it.
            var files = FilterFilesIfInDemo(args);
            NonConfirmedFiles = files;
            // The list is rebuilt from the top, so the scroll position resets on every scene-file
            // change.
            _spaceManagerGuiController.UpdateListElements(scrollIndex: 0);
        }

        /// <summary>
        /// The demo app is not allowed to import remote models. Do not show remote model files here.
        /// </summary>
        private List<SceneFileInfo> FilterFilesIfInDemo(IReadOnlyList<SceneFileInfo> args)
        {
            // Files marked Removed are dropped in every mode, demo or not.
            var items = args
                .Where(file => file.CurrentState != ContainerState.Removed)
                .ToList();

            if (_sceneManagementMediator.IsDemo)
            {
                // Example: in demo mode, with a local file, a remote demo file and a remote
                // non-demo file, only the remote non-demo file is taken out.
                var remove = items
                    .Where(file => file.IsRemoteModel && !file.RemoteModelData.IsDemoFile)
                    .ToList();

                if (remove.Count > 0)
                {
                    items.RemoveRange(remove);
                }
            }

            return items;
        }

        /// <summary>
        /// Create new TreeModel for tree received.
        /// </summary>
        private void HierarchyService_TreeReady(BaseTreeEventArgs args)
        {
            var tree = args.HierarchyTree;
            // The property listener is registered on every tree, including non-space-root ones, so
            // a property change on any tree refreshes the list items.
            tree.RegisterProperty<IHierarchyElementProperty>(Tree_PropertyUpdated);

            if (tree.HierarchyTreeType != HierarchyTreeType.SpaceRoot)
            {
                return;
            }

            // Only the space-root tree reaches this point; model trees get models in
            // RemoveModelTree.
            var model = new TreeElementsModel(tree, this);

            _treeModels.Add(model);

            // If several space-root trees become ready, the last one is kept here, although each
            // one gets its own model and tab.
            SpaceRootTree = tree;

            _spaceManagerGuiController.SpawnTab();
        }

        public void AddModelTree(HierarchyTree tree)
        {
            // The hierarchy service is updated first and scene management second; the model for
            // the tree is then dropped from the list.
            _hierarchyService.AddModelTreeToSpace(tree);
            _sceneManagementMediator.AddModelToSpace(tree);

            // If the tree has no model, FirstOrDefault returns null and List.Remove(null) simply
            // returns false, so nothing changes.
            var model = _treeModels.FirstOrDefault(i => i.Tree == tree);
            _treeModels.Remove(model);
        }

        public void RemoveModelTree(List<HierarchyTree> trees)
        {
            // Scene management receives the whole list in one call, and then each tree is removed
            // from the hierarchy one at a time.
            _sceneManagementMediator.RemoveModelFromSpace(trees);

            foreach (var tree in trees)
            {
                _hierarchyService.RemoveModelTreeFromSpace(tree);

                // A new model is built for each tree with no duplicate check, so removing the same
                // tree twice leaves two models for it.
                var model = new TreeElementsModel(tree, this);

                _treeModels.Add(model);
            }
        }

        /// <summary>
        /// Remove TreeModel tree when it is destroyed.
        /// </summary>
        private void HierarchyService_BeforeTreeDestroyed(BaseTreeEventArgs args)
        {
            var tree = args.HierarchyTree;
            // The tab is destroyed only when a model exists; a model tree that is still in the
            // space has no model, so it has no tab to destroy.
            var model = _treeModels.FirstOrDefault(model => model.Tree == tree);
            if (model != null)
            {
                _treeModels.Remove(model);
                _spaceManagerGuiController.DestroyTab(model);
            }

            // The space-root reference is cleared even if no model was found for the tree.
            if (tree.HierarchyTreeType == HierarchyTreeType.SpaceRoot)
            {
                SpaceRootTree = null;
            }
        }

        private void HierarchyService_SpaceRootTreeUpdated(HierarchyTree tree)
        {
            _spaceManagerGuiController.UpdateGui();
        }

        /// <summary>
        /// Recalculate last entry in the tab to show correct list.
        /// </summary>
        private void Tree_PropertyUpdated(object sender, PropertyMultipleEventArgs properties)
        {
            // The event arguments are ignored; every property change triggers a full refresh of
            // the list items.
            UpdateListItemsProperties();
        }

        public void UpdateListItemsProperties()
        {
            // The Unity object check skips the refresh when the GUI element is missing or
            // destroyed.
            var guiElement = _spaceManagerGuiController.SpaceManagerGuiElement;
            if (guiElement)
            {
                guiElement.UpdateListItems();
            }
        }

        public string GetActiveSpaceName()
        {
            // Every link in this chain must be set, or a NullReferenceException is thrown.
            return _sceneManagementMediator.SceneObjectRegistry.SerializationData.ActiveSceneItem.Name;
        }

        public override void OpenGUI()
        {
            // The base mediator opens first, then the controller; CloseGUI follows the same order.
            base.OpenGUI();
            _spaceManagerGuiController.OpenGUI();
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
            _spaceManagerGuiController.CloseGui();
        }
    }

    #region Realign

    public partial class SpaceManagerMediator
    {
        /// <summary>
        /// Raised after an undo or redo has applied the stored root states, carrying the affected
        /// root transforms.
        /// </summary>
        public event EventHandler<ICollection<Transform>> RealignIsUndoneRedone;

        /// <summary>
        /// Set to true by RPC_OnRealignObjectStarted and back to false by RPC_OnRealignObjectDone;
        /// while it is true, Gui_RealignObject does nothing.
        /// </summary>
        private bool _realignIsInUsage;

        /// <summary>
        /// Re-aligns a specific gameObject
        /// </summary>
        /// <param name="element"> object selected here</param>
        public void Gui_RealignObject(HierarchyTreeElement element)
        {
            if (_realignIsInUsage || element == null)
            {
                return;
            }

            var rootObject = element.ModelNode;

            //Register Undo Callback
            var changeRoot = new Collection<UndoRedoRealignRootContainer>
            {
                new UndoRedoRealignRootContainer(rootObject)
            };
            // The before-snapshot is stored in a field so that RealignMediator_RealigningDone, or
            // a client's done handler, can pair it with the after-snapshot.
            _beforeRealignContainer = new UndoRedoRealignChangeContainer(changeRoot);

            // In a session the model must have a multi-user id; if it has none, the method returns
            // after the snapshot but before subscribing, so realignment never starts.
            if (_multiUserService.Role != MultiUserRole.NotInSession)
            {
                if (!_multiUserService.TryGetIdByReference(element.ModelNode.gameObject, out var id))
                {
                    Debug.LogError($"Could not find multiuser id for Model: {rootObject.name}");
                    return;
                }

                _multiUserService.RemoteMethod(this, nameof(RPC_OnRealignObjectStarted), id);
            }


            //Subscribe to Re-align Done event
            _realignmentMediator.OnReAlignedDone += RealignMediator_RealigningDone;

            // Realignment runs on a one-element array holding only the selected model's root.
            _imageTrackingHandler.RealignObjectWithImageTracking(new[] { rootObject });
        }

        /// <summary>
        /// Clients take their own before-snapshot from their copy of the model. The flag is set
        /// before the lookup, so it stays true even when the id cannot be resolved.
        /// </summary>
        private void RPC_OnRealignObjectStarted(uint id)
        {
            _realignIsInUsage = true;
            if (!_multiUserService.TryGetReferenceById(id, out var model))
            {
                return;
            }

            if (_multiUserService.Role == MultiUserRole.Client)
            {
                var changeRoot = new Collection<UndoRedoRealignRootContainer>
                {
                    new UndoRedoRealignRootContainer(model.transform)
                };
                _beforeRealignContainer = new UndoRedoRealignChangeContainer(changeRoot);
            }
        }

        private void RealignMediator_RealigningDone(Transform imageTrackerReference)
        {
            // Unsubscribing first makes this handler run only once for each realign request.
            _realignmentMediator.OnReAlignedDone -= RealignMediator_RealigningDone;

            // The model comes from the image-tracking handler's current container, not from the
            // element passed in; with no roots, nothing is logged or synced.
            var model = _imageTrackingHandler.CurrentObjectContainer.Roots.FirstOrDefault();
            if (model == null)
            {
                return;
            }

            //Register Undo Callback
            var changeRoot = new Collection<UndoRedoRealignRootContainer>
            {
                new UndoRedoRealignRootContainer(model.transform)
            };
            _afterRealignContainer = new UndoRedoRealignChangeContainer(changeRoot);

            // Every role except Client logs the undo here; clients log theirs in
            // RPC_OnRealignObjectDone from their own snapshots.
            if (_multiUserService.Role != MultiUserRole.Client && _beforeRealignContainer != null)
            {
                // The null check skips logging when no before-snapshot was taken.
                var logAction = new UndoableRealignAction(_beforeRealignContainer, _afterRealignContainer,
                    HandleUndoRedoRealign, this);

                _undoRedoMediator.Actions.LogAction.Invoke(logAction);
            }

            if (_multiUserService.Role != MultiUserRole.NotInSession)
            {
                //Let Clients Sync from Host
                if (!_multiUserService.TryGetIdByReference(model.gameObject, out var id))
                {
                    Debug.LogError($"Could not find multiuser id for Model: {model.name}");
                    return;
                }

                // The realigned transforms are hard-synced before the done call is sent to the
                // other participants.
                _multiUserService.SyncTransformsHard(new[] { model });

                _multiUserService.RemoteMethod(this, nameof(RPC_OnRealignObjectDone), id);
            }
        }

        private void RPC_OnRealignObjectDone(uint id)
        {
            // The flag is cleared before the id lookup, so a failed lookup still unblocks
            // realignment.
            _realignIsInUsage = false;
            if (!_multiUserService.TryGetReferenceById(id, out var model))
            {
                return;
            }

            if (_multiUserService.Role == MultiUserRole.Client)
            {
                var changeRoot = new Collection<UndoRedoRealignRootContainer>
                {
                    new UndoRedoRealignRootContainer(model.transform)
                };
                _afterRealignContainer = new UndoRedoRealignChangeContainer(changeRoot);

                // This pairs with the before-snapshot that RPC_OnRealignObjectStarted took on this
                // client.
                var logAction = new UndoableRealignAction(_beforeRealignContainer, _afterRealignContainer,
                    HandleUndoRedoRealign, this);

                _undoRedoMediator.Actions.LogAction.Invoke(logAction);
            }
        }

        private void HandleUndoRedoRealign(UndoRedoRealignChangeContainer from, UndoRedoRealignChangeContainer to)
        {
            // Each root in the target container applies its stored state, for undo and redo alike.
            foreach (var root in to.Roots)
            {
                root.Apply();
            }

            RealignIsUndoneRedone?.Invoke(this, to.Roots.Select(r => r.Root).ToArray());
        }

        /// <summary>
        /// Shared by the start and done handlers and by the RPC handlers, and overwritten on each
        /// realign.
        /// </summary>
        private UndoRedoRealignChangeContainer _beforeRealignContainer;
        private UndoRedoRealignChangeContainer _afterRealignContainer;
    }

    #endregion

    #region External

    public partial class SpaceManagerMediator
    {
        [UsedImplicitly]
        internal List<HierarchyTreeElement> GetTreeElementsWithName(string nodeName)
        {
            // Each tree model adds at most one element, the first node found by name, and only if
            // that node has a ModelNode.
            var requestedTreeElements = new List<HierarchyTreeElement>();

            foreach (var treeModel in _treeModels)
            {
                var node = treeModel.Tree.GetHierarchyNodeByName(nodeName);
                if (node != null && node.ModelNode != null)
                {
                    requestedTreeElements.Add(node);
                }
            }

            return requestedTreeElements;
        }

        [UsedImplicitly]
        internal List<HierarchyTreeElement> GetTreeElementsWithId(Guid guid)
        {
            // Returns an empty list when no tree holds a node with this identifier.
            var requestedTreeElements = new List<HierarchyTreeElement>();
            foreach (var treeModel in _treeModels)
            {
                if (treeModel.Tree.TryGetHierarchyNodeByHierarchyIdentifier(guid, out var node))
                {
                    requestedTreeElements.Add(node);
                }
            }

            return requestedTreeElements;
        }
    }
#endregion
}
