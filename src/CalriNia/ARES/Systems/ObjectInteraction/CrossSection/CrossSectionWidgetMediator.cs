/*
 * Manages the box, sphere and plane clipping widgets in a scene. It creates them from prefabs,
 * tracks the live ones per CrossSectionType, and keeps one network container per type in step
 * across a multi-user session. It also pushes each container's state to the object visualizer,
 * records undo/redo steps, and saves or restores the widgets with the scene. Initialize must run
 * first: it resolves the GUI controller and services, builds the runtime container dictionary and
 * subscribes to scene and container events that most other methods rely on. Box and sphere groups
 * carry two ids (Box/Box2, Sphere/Sphere2), and per-group queues plus the clip-inside flag decide
 * how many may be live and which id the menu widget offers next. A host or standalone instance
 * logs undo actions itself, while a client asks the host through RPCs to snapshot the before state
 * and then to log the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.MultiUser;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Serialization;
using UtilityBox;
using static UtilityBox.MiscUtil;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Transforms;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection {
    /// <summary>
    /// Mediator class for all CrossSection interactions
    /// </summary>
    [RequireComponent(typeof(PersistentNetworkIdentity))]
    public class CrossSectionWidgetMediator : BaseCalriNiaGUIMediator {
        /// <summary>
        /// Widget group alignment types
        /// </summary>
        public Action<BoxAlingmentType> BoxWidgetGroupAlignmentChanged;
        /// <summary>
        /// Both alignment events are raised only by UpdateBoxWidgetGroupAlignment and
        /// UpdatePlaneWidgetGroupAlignment, after the backing field is set, so handlers receive the
        /// new value; UpdateWidgetAlignmentDropdownGui changes the same fields without raising
        /// them.
        /// </summary>
        public Action<PlaneAlingmentType> PlaneWidgetGroupAlignmentChanged;

        /// <summary>
        /// Sets if the widgets should clip inside or outside of group
        /// </summary>
        public ObservableDictionary<CrossSectionGroupType, bool> WidgetGroupClippingFlags {
            // True means the group clips inside (ClippingSide.Inside), false outside. Initialize
            // hooks ItemUpdated to UpdateClippingSide, and the flag also decides how many widgets
            // of a box or sphere group may be live at once.
            get;
            set;
        } = new ObservableDictionary<CrossSectionGroupType, bool> {
            { CrossSectionGroupType.BoxGroup, true },
            { CrossSectionGroupType.SphereGroup, true },
            { CrossSectionGroupType.PlaneGroup, true }
        };

        /// <summary>
        /// Per group, the widget types in the order they were spawned or restored.
        /// ProcessWidgetSpawningAndDeletion appends to it and trims it when it exceeds the group's
        /// capacity, and SelectWidgetTypeToCreate reads its first item.
        /// </summary>
        Dictionary<CrossSectionGroupType, List<CrossSectionType>> _widgetGroupQueues = new Dictionary<CrossSectionGroupType, List<CrossSectionType>> {
            { CrossSectionGroupType.BoxGroup, new List<CrossSectionType>() },
            { CrossSectionGroupType.SphereGroup, new List<CrossSectionType>() },
            { CrossSectionGroupType.PlaneGroup, new List<CrossSectionType>() }
        };

        /// <summary>
        /// List is copied to Runtime Dictionary. (Because Serialized Dictionaries can't be displayed by Unity Inspector directly, we are using the List here.)
        /// </summary>
        [SerializeField] List<CrossSectionToolNetworkContainer> _widgetToolNetworkContainers = new List<CrossSectionToolNetworkContainer>();

        /// <summary>
        /// Snapshot of a container's state taken before a drag, detach, clip change or deletion, so
        /// that the matching release or RPC_LogUserAction can log a before/after undo step. Null
        /// means no step is pending, and consumers reset the entry after logging.
        /// </summary>
        readonly Dictionary<CrossSectionType, CrossSectionToolNetworkData?> _lastPickedWidgetContainerData = new Dictionary<CrossSectionType, CrossSectionToolNetworkData?>{
            {CrossSectionType.Box, null}, {CrossSectionType.Sphere, null}, {CrossSectionType.Plane, null},
            {CrossSectionType.Box2, null}, {CrossSectionType.Sphere2, null},
        };

        /// <summary>
        /// Current Spawned GameObjects for widgets.
        /// Key-Value pair : (CrossSectionGroupType, CrossSectionWidget).
        /// </summary>
        public Dictionary<CrossSectionGroupType, CrossSectionWidget> SpawnedWidgetsInMenu {
            // The widget currently offered in the menu for each group, or null when there is none.
            // Its WidgetType is rewritten between the 1 and 2 ids so that the next detach takes
            // whichever id is free.
            get;
            set;
        } = new ObservableDictionary<CrossSectionGroupType, CrossSectionWidget> {
            { CrossSectionGroupType.BoxGroup, null },
            { CrossSectionGroupType.SphereGroup, null },
            { CrossSectionGroupType.PlaneGroup, null }
        };

        /// <summary>
        /// Receives every container state through UpdateShaderVisualizer; when it is null, that
        /// method logs an error and skips the update.
        /// </summary>
        [SerializeField] ObjectVisualizer _objectVisualizer = null;
        /// <summary>
        /// Holds the undo stack that host-side actions are logged into.
        /// </summary>
        [SerializeField] UndoRedoMediator _undoRedoMediator = null;

        /// <summary>
        /// Supplies the ActiveSpace whose CrossSectionRoot parents live widgets, plus the load,
        /// save and import events subscribed in Initialize.
        /// </summary>
        [SerializeField] SceneManagementMediator _sceneManagementMediator = null;
        /// <summary>
        /// Used to mirror remote alignment values in the dropdowns and to show the outside-clipping
        /// deletion prompt.
        /// </summary>
        [SerializeField] CrossSectionPanelMediator _crossSectionPanelMediator = null;
        /// <summary>
        /// Localized texts read at call time by the two toast methods at the end of the class.
        /// </summary>
        [SerializeField] LocalizeStringEvent _importModelToAlignStrEvent;
        [SerializeField] LocalizeStringEvent _cannotAlignLockedWidgetStrEvent;

        /// <summary>
        /// Passed to InitializeGuiParameters, which picks the container for the current target
        /// device and yields the GUI controller.
        /// </summary>
        [FormerlySerializedAs("_GUIContainers")]
        [Header("Settings")]
        [Tooltip("List of GUIContainers for configuring different GUI settings for different target devices")]
        [SerializeField] List<CrossSectionWidgetsGUIContainer> _guiContainers;

        /// <summary>
        /// Scene Persistence
        /// </summary>
        CrossSectionDataContainer _crossSectionDataContainer = new CrossSectionDataContainer();

        /// <summary>
        /// Set in Initialize; group lookups, widget creation and menu handling all dereference it,
        /// so those calls need Initialize to have run.
        /// </summary>
        ICalriNiaCrossSectionWidgetsGUIController _crossSectionGuiController = null;
        /// <summary>
        /// Resolved in InitializeMultiUserService; its Role (Host, Client or other) selects the
        /// undo-logging branch in every state-changing method.
        /// </summary>
        MultiUserService _multiUserService = null;
        IVeldeLinWorldService _appWorldService = null;

        /// <summary>
        /// Group-wide alignment, copied as an int into each container by
        /// UpdateRemoteWidgetAlignmentData and overwritten from remote data in
        /// UpdateWidgetAlignmentDropdownGui.
        /// </summary>
        BoxAlingmentType _boxWidgetGroupAlignmentType;

        PlaneAlingmentType _planeWidgetGroupAlignmentType;

        /// <summary>
        /// Runtime Dictionary
        /// </summary>
        Dictionary<CrossSectionType, CrossSectionToolNetworkContainer> _runtimeWidgetToolNetworkContainers;
        /// <summary>
        /// Setting these properties only stores the value; no event is raised and no widget is
        /// realigned.
        /// </summary>
        public BoxAlingmentType BoxWidgetGroupAlignmentType {
            get => _boxWidgetGroupAlignmentType;
            set => _boxWidgetGroupAlignmentType = value;
        }
        public PlaneAlingmentType PlaneWidgetGroupAlignmentType {
            get => _planeWidgetGroupAlignmentType;
            set => _planeWidgetGroupAlignmentType = value;
        }
        /// <summary>
        /// Null until Initialize fills it. Lookups use the Dictionary indexer, so a
        /// CrossSectionType without a serialized container throws KeyNotFoundException.
        /// </summary>
        public Dictionary<CrossSectionType, CrossSectionToolNetworkContainer> WidgetToolNetworkContainers {
            get => _runtimeWidgetToolNetworkContainers;
            set => _runtimeWidgetToolNetworkContainers = value;
        }
        /// <summary>
        /// SerializeActiveCrossSections fills it when saving starts, and SceneMediator_SceneLoaded
        /// rebuilds widgets from whatever instance it holds at that point.
        /// </summary>
        public CrossSectionDataContainer CrossSectionDataContainer {
            get => _crossSectionDataContainer;
            set => _crossSectionDataContainer = value;
        }

        /// <summary>
        /// Captured when switching a group to outside clipping with two live widgets, and read by
        /// DeleteFirstWidget, DeleteSecondWidget and CancelDeletion. The list stays null until the
        /// first prompt, so those handlers do nothing before then.
        /// </summary>
        CrossSectionGroupType _currentDeletionWidgetGroup;
        List<CrossSectionWidget> _currentDeletionActiveWidgetsOfGroup;

        /// <summary>
        /// Runtime Dictionary
        /// </summary>
        Dictionary<CrossSectionType, CrossSectionWidget> _activeCrossSectionWidgets = null;
        /// <summary>
        /// Keyed by CrossSectionType, so at most one live widget exists per type; a key's presence
        /// is how the rest of the class tests whether a type is live in the scene.
        /// </summary>
        public CrossSectionWidgetMediator() {
            _activeCrossSectionWidgets = new Dictionary<CrossSectionType, CrossSectionWidget>();
        }

        //---CallBack for ClippingFlags in macro level---
        void WidgetGroupClippingFlags_ItemUpdated(CrossSectionGroupType widgetGroup, bool isClipInside) =>
            UpdateClippingSide(widgetGroup, isClipInside);
        //-------------------------

        //---Scene Management---

        /// <summary>
        /// Serialize all active cross sections (that are in the scene) into the CrossSectionDataContainer
        /// </summary>
        void SerializeActiveCrossSections() {
            // Note: This will only get the active widgets that are parented to the CrossSectionGroup
            List<CrossSectionData> widgetData = _sceneManagementMediator.SceneObjectRegistry.ActiveSpace.CrossSectionRoot
                .GetComponentsInChildren<CrossSectionWidget>()
                .Select(curData => curData.ToCrossSectionData())
                .ToList();

            // Replaces the previous list outright; an empty CrossSectionRoot saves an empty list.
            _crossSectionDataContainer.CrossSectionDataList = widgetData;
        }

        /// <summary>
        /// Creates CrossSection widgets from CrossSectionDataContainer
        /// </summary>
        CrossSectionWidget[] DeserializeActiveCrossSections(CrossSectionDataContainer crossSectionDataContainer) {
            foreach (var widgetData in crossSectionDataContainer.CrossSectionDataList) {
                CrossSectionType crossSectionType = widgetData.CrossSectionType;

                var widget = CreateWidget(crossSectionType);
                var widgetObj = widget.gameObject;
                widgetObj.SetActive(false);
                widget.SetLockUIState(widgetData.LockUi);
                widgetObj.SetActive(true);
                widget.IsActive = true;

                // The widget is reparented under CrossSectionRoot before the saved local values
                // are assigned, because local position, rotation and scale are interpreted
                // relative to the current parent.
                MoveWidgetInActiveAresSpace(widget.transform);

                TransformInfo widgetTransformInfo = widgetData.TransformInfo;
                Transform widgetTransform = widget.transform;
                widgetTransform.localPosition = widgetTransformInfo.LocalPosition;
                widgetTransform.localRotation = widgetTransformInfo.LocalRotation;
                widgetTransform.localScale = widgetTransformInfo.LocalScale;
                // UpdateWidgetShader is not run at once; it is scheduled through MiscUtil.Invoke
                // with 0.5 as the delay argument, and when it runs it copies the transform into
                // the container, marks it active and broadcasts it.
                MiscUtil.Invoke(this, (Action<CrossSectionWidget>)this.UpdateWidgetShader, widget, 0.5f);

                _activeCrossSectionWidgets.Add(crossSectionType, widget);
            }

            // The result holds every live widget in the dictionary, not only those created by this
            // call.
            CrossSectionWidget[] activeWidgetsArray = _activeCrossSectionWidgets.ToValuesArray();
            return activeWidgetsArray;
        }

        /// <summary>
        /// Event handler Importing all relevant data from cross section serialization container
        /// </summary>
        void SceneMediator_SceneLoaded() {
            // After restoring, each returned widget's type is appended to its group queue so
            // spawning capacity and next-id selection account for it.
            CrossSectionWidget[] crossWidgets = DeserializeActiveCrossSections(_crossSectionDataContainer);
            foreach (var widget in crossWidgets) {
                FillQueuesForActiveCrossSections(widget.WidgetType);
            }
        }

        /// <summary>
        /// Update widget shaders when scene is loaded because we need to change the materials of the scene
        /// objects when new BIM is added
        /// </summary>
        void SceneMediator_ModelImportFinished(SceneFileInfo sceneFile) {
            RefreshActiveWidgetsShaderEffect();
        }

        /// <summary>
        /// Re-sends the state of every live widget to its container and the visualizer; it returns
        /// at once when no widget is live.
        /// </summary>
        void RefreshActiveWidgetsShaderEffect() {
            if (_activeCrossSectionWidgets.IsNullOrEmptyList()) {
                return;
            }

            var activeWidgetsArray = _activeCrossSectionWidgets.ToValuesArray();
            if (activeWidgetsArray.IsValidList()) {
                foreach (var activeWidget in activeWidgetsArray) {
                    UpdateWidgetShader(activeWidget);
                }
            }
        }

        /// <summary>
        /// Event handler for serializing all cross sections when scene is saved
        /// </summary>
        void SceneMediator_SceneSavingStarted(object sender, EventArgs args) {
            SerializeActiveCrossSections();
        }

        /// <summary>
        /// Refreshes every group's button; the private overload returns at once while the GUI is
        /// closed.
        /// </summary>
        public void UpdateClippingButtonText() {
            foreach (var groupType in WidgetGroupClippingFlags.ToKeysArray()) {
                UpdateClippingButtonText(groupType);
            }
        }
        /// <summary>
        /// Toggle CrossSectionGroup clippingSide flag
        /// </summary>
        /// <param name="widgetGroup"></param>
        /// <returns>Toggled ClippingSide boolean value</returns>
        public bool ToggleWidgetGroupClipFlag(CrossSectionGroupType widgetGroup) {
            // Writes the negated flag back through the observable dictionary and returns the new
            // value, for example BoxGroup true becomes false and false is returned.
            WidgetGroupClippingFlags[widgetGroup] = !WidgetGroupClippingFlags[widgetGroup];
            return WidgetGroupClippingFlags[widgetGroup];
        }

        bool GetWidgetGroupClipInsideFlag(CrossSectionGroupType widgetGroup) =>
            WidgetGroupClippingFlags[widgetGroup];

        /// <summary>
        /// Appends without any capacity check; used only when restoring a scene.
        /// </summary>
        void FillQueuesForActiveCrossSections(CrossSectionType crossSectionType) {
            CrossSectionGroupType crossSectionGroupType = GetCrossSectionWidgetGroup(crossSectionType);
            List<CrossSectionType> crossSectionGroupQueue = GetQueueForCrossSectionGroup(crossSectionGroupType);
            crossSectionGroupQueue.Add(crossSectionType);
        }

        List<CrossSectionType> GetQueueForCrossSectionGroup(CrossSectionGroupType crossSectionGroup) {
            return _widgetGroupQueues[crossSectionGroup];
        }

        /// <summary>
        /// Copies the widget's local position and rotation but its lossyScale, which is world
        /// scale. It then marks the container active, claims ownership while in a session,
        /// broadcasts the state and pushes it to the visualizer.
        /// </summary>
        void UpdateWidgetShader(CrossSectionWidget widget) {
            CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[widget.WidgetType];

            widgetContainer.IsActive = true;

            widgetContainer.CurrentPosition = widget.transform.localPosition;
            widgetContainer.CurrentRotation = widget.transform.localRotation;
            widgetContainer.CurrentScale = widget.transform.lossyScale;
            if (_multiUserService.IsInSession) {
                widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
            }
            widgetContainer.UpdateStateMultiuser();
            
            UpdateShaderVisualizer(widgetContainer);

        }

        /// <summary>
        /// Inits Mediators
        /// </summary>
        public override void Initialize() {
            // Order matters here: the GUI controller is created first because later lookups go
            // through it. Services are resolved before the container loop because
            // container.Initialize and SetParent use _multiUserService and _appWorldService. A
            // failed dependency is only logged and initialization continues.
            base.Initialize();

            // Init GUI Containers
            InitializeGuiParameters(_guiContainers,
                out CrossSectionWidgetsGUIContainer guiContainer,
                out CrossSectionWidgetsGUIActions guiActions,
                out _crossSectionGuiController);

            _sceneManagementMediator.SceneObjectRegistry.SceneLoaded += SceneMediator_SceneLoaded;
            _sceneManagementMediator.SceneSavingStarted += SceneMediator_SceneSavingStarted;
            _sceneManagementMediator.ModelImportFinished += SceneMediator_ModelImportFinished;
            this.WidgetGroupClippingFlags.ItemUpdated += WidgetGroupClippingFlags_ItemUpdated;

            if(!InitializeDependencies()) {
                Debug.LogError("Could not initialize all dependencies!", this);
            }

            // Built from the serialized list; if two entries share a CrossSectionType, the later
            // one replaces the earlier. Every container gets both change handlers and is parented
            // under the app world transform.
            _runtimeWidgetToolNetworkContainers = new Dictionary<CrossSectionType, CrossSectionToolNetworkContainer>();
            foreach (var container in _widgetToolNetworkContainers) {
                _runtimeWidgetToolNetworkContainers[container.CrossSectionType] = container;

                container.ContainerChanged += WidgetContainer_ContainerUpdated;
                container.ContainerManipulatedByOtherUser += WidgetContainer_ContainerManipulatedByOtherUser;
                container.Initialize(_multiUserService, this);

                container.transform.SetParent(_appWorldService.AppWorldTransform);
            }
        }

        /// <summary>
        /// Updates Widget Group Alignment via GUI dropdowns
        /// </summary>
        /// <param name="boxAlignmentType"></param>
        public void UpdateBoxWidgetGroupAlignment(BoxAlingmentType boxAlignmentType) {
            // Stores the type, raises the event and warns about locked widgets. It then re-sends
            // shader state for each live box-group widget and finally pushes the alignment to
            // every box-group container. Unlike the plane path, no widget rotation changes here.
            _boxWidgetGroupAlignmentType = boxAlignmentType;
            OnBoxWidgetGroupAlignmentChanged();
            CrossSectionGroupType crossSectionGroupType = CrossSectionGroupType.BoxGroup;
            List<CrossSectionWidget> boxWidgetsInGroup = GetActiveWidgetsOfGroup(crossSectionGroupType);
            ShowNotification_CannotAlignLockedWidget(crossSectionGroupType);
            foreach (var boxWidgetInGroup in boxWidgetsInGroup) {
                UpdateWidgetShader(boxWidgetInGroup);
            }
            UpdateMultiUserBoxAlignmentData();
        }

        /// <summary>
        /// Walks the serialized list, so inactive box containers also receive the new alignment. A
        /// type missing from every prefab container is treated as BoxGroup by
        /// GetCrossSectionGroupType.
        /// </summary>
        void UpdateMultiUserBoxAlignmentData() {
            foreach (var widgetNetworkContainer in _widgetToolNetworkContainers) {
                CrossSectionToolNetworkData curData = widgetNetworkContainer.ToWidgetNetworkData();
                CrossSectionGroupType crossSectionGroupType = GetCrossSectionGroupType(curData.CrossSectionType);
                if(crossSectionGroupType == CrossSectionGroupType.BoxGroup) {
                    UpdateRemoteWidgetAlignmentData(widgetNetworkContainer.CrossSectionType);
                }
            }
        }

        void OnBoxWidgetGroupAlignmentChanged() {
            BoxWidgetGroupAlignmentChanged?.Invoke(_boxWidgetGroupAlignmentType);
        }

        /// <summary>
        /// Stores the type and raises the event before rotating widgets, so listeners see the value
        /// the widgets are about to take.
        /// </summary>
        public void UpdatePlaneWidgetGroupAlignment(PlaneAlingmentType planeAlignmentType) {
            _planeWidgetGroupAlignmentType = planeAlignmentType;
            OnPlaneWidgetGroupAlignmentChanged();
            SetAlignmentForAllPlaneWidgets();
        }

        void OnPlaneWidgetGroupAlignmentChanged() {
            PlaneWidgetGroupAlignmentChanged?.Invoke(_planeWidgetGroupAlignmentType);
        }

        /// <summary>
        /// Sets the alignments for all active plane widgets
        /// </summary>
        void SetAlignmentForAllPlaneWidgets() {
            // Does nothing when no plane widget is live. Locked or destroyed widgets are skipped,
            // and each remaining one is rotated, then has its shader refreshed and its alignment
            // sent.
            CrossSectionGroupType crossSectionGroupType = CrossSectionGroupType.PlaneGroup;
            List<CrossSectionWidget> planeWidgetsInGroup = GetActiveWidgetsOfGroup(crossSectionGroupType);
            if (planeWidgetsInGroup.IsNullOrEmptyList()) {
                return;
            }

            ShowNotification_CannotAlignLockedWidget(crossSectionGroupType);
            foreach (var planeWidget in planeWidgetsInGroup) {
                if(planeWidget.IsNull()||planeWidget.LockUi) {
                    continue;
                }

                SetPlaneWidgetAlignment(_planeWidgetGroupAlignmentType, planeWidget, GetAppWorldTransform().gameObject);
                UpdateWidgetShader(planeWidget);
                UpdateRemoteWidgetAlignmentData(planeWidget.WidgetType);
            }
        }

        /// <summary>
        /// No toast for Global box alignment or XY plane alignment, which are treated here as
        /// needing no warning; for any other choice, a toast appears when any live widget of the
        /// group is locked. The sphere group always reaches the locked check.
        /// </summary>
        void ShowNotification_CannotAlignLockedWidget(CrossSectionGroupType crossSectionGroupType) {
            if(crossSectionGroupType == CrossSectionGroupType.BoxGroup && _boxWidgetGroupAlignmentType == BoxAlingmentType.Global) {
                return;
            }

            if(crossSectionGroupType == CrossSectionGroupType.PlaneGroup && _planeWidgetGroupAlignmentType == PlaneAlingmentType.XY) {
                return;
            }
            
            if(IsAnyActiveWidgetOfGroupTypeLocked(crossSectionGroupType)) {
                ShowToastMessage_CannotAlignLockedWidget();
            }
        }
        
        /// <summary>
        /// Removes the handlers added in Initialize from the scene mediator and the clipping flags
        /// before base cleanup.
        /// </summary>
        protected override void OnDestroy() {
            _sceneManagementMediator.SceneObjectRegistry.SceneLoaded -= SceneMediator_SceneLoaded;
            _sceneManagementMediator.SceneSavingStarted -= SceneMediator_SceneSavingStarted;
            this.WidgetGroupClippingFlags.ItemUpdated -= WidgetGroupClippingFlags_ItemUpdated;
            base.OnDestroy();
        }

        /// <summary>
        /// Updates the alignment menu dropdown GUIs
        /// </summary>
        public void UpdateWidgetAlignmentDropdownGui(CrossSectionToolNetworkData widgetData) {
            // The remote ints are cast to the enums without a range check and stored without
            // raising the alignment events; the panel receives the raw ints.
            int boxAlignmentType = widgetData.BoxAlignmentType;
            int planeAlignmentType = widgetData.PlaneAlignmentType;
            
            _boxWidgetGroupAlignmentType = (BoxAlingmentType)boxAlignmentType;
            _planeWidgetGroupAlignmentType = (PlaneAlingmentType)planeAlignmentType;
            
            _crossSectionPanelMediator.UpdateWidgetAlignmentDropdownGui(boxAlignmentType, planeAlignmentType);
        }

        /// <summary>
        /// Only CloseGUI is wired into the actions handed to the widgets.
        /// </summary>
        public override CalriNiaGUIActions SetGuiActions() {
            return new CrossSectionWidgetsGUIActions {
                CloseGUI = CloseGUI
            };
        }

        public Transform GetAppWorldTransform() {
            return _appWorldService.AppWorldTransform;
        }

        #region GUI opening and closing
        /// <summary>
        /// Opens the cross section widget GUIs
        /// </summary>
        public override void OpenGUI() {
            // After the controller opens and receives the containers, each type's collider is
            // disabled while another user drags it, and every container is re-sent to the
            // visualizer.
            base.OpenGUI();
            _crossSectionGuiController.OpenGUI();
            _crossSectionGuiController.InitializeContainers(WidgetToolNetworkContainers);

            foreach (var widgetNetworkContainer in _runtimeWidgetToolNetworkContainers.Values) {
                SetWidgetColliderEnabled(widgetNetworkContainer.CrossSectionType, !widgetNetworkContainer.DraggedByOtherUser);
                UpdateShaderVisualizer(widgetNetworkContainer);
            }
        }
        public override void CloseGUI() {
            base.CloseGUI();
            _crossSectionGuiController.CloseGui();

            foreach (var widgetNetworkContainer in _runtimeWidgetToolNetworkContainers.Values) {
                UpdateShaderVisualizer(widgetNetworkContainer);// Return to standard configuration.
            }
        }
        #endregion

        #region Init Dependencies
        /// <summary>
        /// Stops at the first failure, so the multi-user service is not resolved when the world
        /// service is missing.
        /// </summary>
        bool InitializeDependencies() {
            if(!InitializeAppWorldService()) {
                return false;
            }
            if(!InitializeMultiUserService()) {
                return false;
            }
            return true;
        }
        bool InitializeAppWorldService() {
            _appWorldService = CalnoDex.GetService<IVeldeLinWorldService>();
            if(_appWorldService == null) {
                Debug.LogError("Could not get AppWorldService!", this);
                return false;
            }
            return true;
        }
        bool InitializeMultiUserService() {
            // The explicit cast throws InvalidCastException if the registered service is another
            // implementation; a null result passes the cast and is caught by the check below.
            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            if (_multiUserService == null) {
                Debug.LogError("Could not get MultiUserService!", this);
                return false;
            }
            // Unity objects convert to bool, so a missing component compares equal to false;
            // RequireComponent on the class normally adds one.
            if (GetComponent<PersistentNetworkIdentity>() == false) {
                Debug.LogError("This component requires a PersistentNetworkIdentity", this);
                return false;
            }
            return true;
        }
        #endregion

        #region Network Data Update
        /// <summary>
        /// Both group alignments are written into the container whatever its group, ownership is
        /// claimed in a session, and UpdateRemoteAlignmentState sends them on.
        /// </summary>
        void UpdateRemoteWidgetAlignmentData(CrossSectionType widgetType) {
            CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[widgetType];

            widgetContainer.BoxAlignmentType = (int)_boxWidgetGroupAlignmentType;// BoxAlignnmentType: Align type must be updated for UpdateNetworkData
            widgetContainer.PlaneAlignmentType = (int)_planeWidgetGroupAlignmentType;
            if (_multiUserService.IsInSession) {
                widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
            }
            widgetContainer.UpdateRemoteAlignmentState();
        }
        /// <summary>
        /// Acts only on an active widget of type Plane. Each case starts from the world origin's
        /// rotation. XY then turns 90 degrees about the widget's own x axis, because
        /// Transform.Rotate defaults to local space, XZ keeps the origin rotation, and YZ turns 90
        /// degrees about the local z axis; any other value leaves the rotation unchanged.
        /// </summary>
        public void SetPlaneWidgetAlignment(PlaneAlingmentType planeAlignmentType, CrossSectionWidget planeWidget, GameObject worldOrigin) {
            if (planeWidget == null || planeWidget.WidgetType != CrossSectionType.Plane)
                return;

            if(!planeWidget.IsActive) {
                return;
            }

            if (planeAlignmentType == PlaneAlingmentType.XY) {
                planeWidget.transform.rotation = worldOrigin.transform.rotation;
                planeWidget.transform.Rotate(Vector3.right, 90.0f);
            }
            else if (planeAlignmentType == PlaneAlingmentType.XZ) {
                planeWidget.transform.rotation = worldOrigin.transform.rotation;

            }
            else if (planeAlignmentType == PlaneAlingmentType.YZ) {
                planeWidget.transform.rotation = worldOrigin.transform.rotation;
                planeWidget.transform.Rotate(Vector3.forward, 90.0f);
            }
        }
        #endregion

        #region Manage widget objects in ares space
        /// <summary>
        /// Deletes widget of the given widget type
        /// </summary>
        /// <param name="widgetType"></param>
        /// <param name="fireEvent">Fires OnCrossSectionDeleted to enable user action logging.</param>
        public void DeleteWidgetObject(CrossSectionType widgetType, bool fireEvent = true) {
            // With fireEvent, OnCrossSectionDeleted deactivates the container and records undo
            // before the object goes. Callers pass false when trimming a group queue or redoing a
            // deletion, where no new undo step is wanted. Object.Destroy removes the object at the
            // end of the frame.
            if (_activeCrossSectionWidgets.IsValidKeyAndValue(widgetType, out CrossSectionWidget widget, false)) {
                if (fireEvent) {
                    OnCrossSectionDeleted(widget);
                }
                _activeCrossSectionWidgets.RemoveIfExist(widgetType);
                UnityEngine.Object.Destroy(widget.gameObject);
            }
        }

        public void SetWidgetColliderEnabled(CrossSectionType type, bool enable) {
            if (_activeCrossSectionWidgets.IsValidKeyAndValue(type, out CrossSectionWidget widget, false)) {
                widget.SetColliderEnabled(enable);
            }
        }

        /// <summary>
        /// A non-client snapshots the container, applies the side, broadcasts it, snapshots again
        /// and logs the step locally. A client first asks the host to snapshot its copy, then
        /// changes and broadcasts, then asks the host to log. With isActiveWidget false, the
        /// visualizer is not updated, which fits groups with no live widget.
        /// </summary>
        public ClippingSide SetClippingSide(CrossSectionType widgetType, bool isClipInside, bool isActiveWidget = true) {
            CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[widgetType];
            ClippingSide clipSide = isClipInside ? ClippingSide.Inside : ClippingSide.Outside;
            if (_multiUserService.Role != MultiUserRole.Client) {
                CrossSectionToolNetworkData beforeData = new CrossSectionToolNetworkData(widgetContainer);
                widgetContainer.ClippingSide = clipSide;
                if (_multiUserService.IsInSession) {
                    widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
                }
                widgetContainer.UpdateStateMultiuser();
                if (isActiveWidget)
                    UpdateShaderVisualizer(widgetContainer);

                CrossSectionToolNetworkData afterData = new CrossSectionToolNetworkData(widgetContainer);
                _undoRedoMediator.Actions.LogAction(new UndoableCrossSectionAction(beforeData, afterData, HandleUndoRedo, this));
            }
            else {
                _multiUserService.RemoteMethod(this, nameof(RPC_StoreBeforeStateOnHost), (int)widgetType);

                widgetContainer.ClippingSide = clipSide;
                if (_multiUserService.IsInSession) {
                    widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
                }
                widgetContainer.UpdateStateMultiuser();

                if (isActiveWidget) {
                    UpdateShaderVisualizer(widgetContainer);
                }

                _multiUserService.RemoteMethod(this, nameof(RPC_LogUserAction), (int)widgetType);
            }
            return widgetContainer.ClippingSide;
        }

        /// <summary>
        /// Ignores containers that are not active. The container is marked as changed by widget
        /// interaction and broadcast; the host keeps the pre-drag snapshot, and a client asks the
        /// host to keep its own.
        /// </summary>
        public void OnPickedUpCrossSectionWidget(CrossSectionWidget widget) {
            CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[widget.WidgetType];
            if (widgetContainer.IsActive is false) {
                return;
            }

            widgetContainer.ChangedViaWidgetInteraction = true;
            if (_multiUserService.IsInSession) {
                widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
            }
            widgetContainer.UpdateStateMultiuser();

            if (_multiUserService.Role != MultiUserRole.Client) {
                _lastPickedWidgetContainerData[widget.WidgetType] = widgetContainer.ToWidgetNetworkData();
            }
            else {
                _multiUserService.RemoteMethod(this, nameof(RPC_StoreBeforeStateOnHost), (int)widget.WidgetType);
            }
        }

        /// <summary>
        /// Clears the interaction mark and broadcasts the final state. The host logs a before/after
        /// step only when a pickup snapshot exists, then clears it; a client asks the host to do
        /// the same.
        /// </summary>
        public void OnCrossSectionReleased(CrossSectionWidget widget) {
            CrossSectionType widgetType = widget.WidgetType;
            CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[widgetType];
            if (widgetContainer.IsActive is false) {
                return;
            }

            widgetContainer.ChangedViaWidgetInteraction = false;
            if (_multiUserService.IsInSession) {
                widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
            }
            widgetContainer.UpdateStateMultiuser();

            if (_multiUserService.Role != MultiUserRole.Client) {
                if (_lastPickedWidgetContainerData[widgetType] is CrossSectionToolNetworkData beforeData) {
                    CrossSectionToolNetworkData afterData = new CrossSectionToolNetworkData(widgetContainer);
                    _undoRedoMediator.LogAction(new UndoableCrossSectionAction(beforeData, afterData, HandleUndoRedo, this));
                }

                _lastPickedWidgetContainerData[widgetType] = default;
            }
            else {
                _multiUserService.RemoteMethod(this, nameof(RPC_LogUserAction), (int)widgetType);
            }
        }

        /// <summary>
        /// Runs when a widget is pulled out of the menu. It is parented to the app world first, so
        /// the position, rotation and scale recorded below are relative to that transform. The
        /// container is broadcast as a new widget before the object moves under CrossSectionRoot.
        /// </summary>
        public void OnCrossSectionDetached(CrossSectionWidget widget) {
            widget.transform.SetParent(GetAppWorldTransform());

            CrossSectionType widgetType = widget.WidgetType;
            // Must run before the widget is registered below: it may destroy an older live widget
            // of a type that no longer fits the group and spawns the next menu widget.
            ProcessWidgetSpawningAndDeletion(widgetType);

            CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[widgetType];
            if(_multiUserService.IsInSession) {
                widgetContainer.CreatorNetworkID = _multiUserService.LocalConnectionId;
                widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;                
            }
            widgetContainer.ChangedViaWidgetInteraction = true;
            widgetContainer.IsActive = true;
            widgetContainer.CurrentPosition = widget.transform.localPosition;
            widgetContainer.CurrentRotation = widget.transform.localRotation;
            widgetContainer.CurrentScale = widget.transform.lossyScale;
            widgetContainer.UpdateStateMultiuser(isNewWidget: true);

            MoveWidgetInActiveAresSpace(widget.transform);
            UpdateShaderVisualizer(widgetContainer);

            // A type already present is replaced in place, otherwise it is added, so a second
            // detach of the same type never throws.
            bool isActiveWidgetLastsInIndex = _activeCrossSectionWidgets.IsValidKeyAndValue(widget.WidgetType, out CrossSectionWidget _, true);
            if (isActiveWidgetLastsInIndex) {
                _activeCrossSectionWidgets[widget.WidgetType] = widget;
            }
            else {
                _activeCrossSectionWidgets.Add(widget.WidgetType, widget);
            }

            // The snapshot is taken after the container is already active, so the step logged on
            // release covers the move from the detach position, not the creation.
            if(_multiUserService.Role != MultiUserRole.Client) {
                _lastPickedWidgetContainerData[widgetType] = new CrossSectionToolNetworkData(widgetContainer);
            }
            else {
                _multiUserService.RemoteMethod(this, nameof(RPC_StoreBeforeStateOnHost), (int)widgetType);
            }
        }

        /// <summary>
        /// Capacity is the count of the group's homogeneous types, minus one for a box or sphere
        /// group clipping outside; for example [Box, Box2] allows 2 inside and 1 outside. The list
        /// is copied so RemoveLast does not touch the prefab container's list. Once the queue holds
        /// more than capacity, one type comes off it via RemoveLast(true), its live widget is
        /// destroyed without an undo step, and the menu widget takes that id.
        /// </summary>
        void ProcessWidgetSpawningAndDeletion(CrossSectionType widgetType, bool isFromMultiuser= false) {
            CrossSectionGroupType crossSectionGroupType = GetCrossSectionWidgetGroup(widgetType);

            var homogeneousWidgetTypes = new List<CrossSectionType>(GetWidgetPrefabTypeContainer(crossSectionGroupType).HomogeneousWidgetTypes);

            var isInside = GetWidgetGroupClipInsideFlag(crossSectionGroupType);
            if(IsBoxOrSphereGroup(crossSectionGroupType) && !isInside){
                homogeneousWidgetTypes.RemoveLast(true);
            }

            CrossSectionType? typeToDelete = null;
            CrossSectionType? nextType = null;

            List<CrossSectionType> queueOfCrossSectionGroup = _widgetGroupQueues[crossSectionGroupType];
            queueOfCrossSectionGroup.Add(widgetType);

            nextType = homogeneousWidgetTypes.Next(widgetType);
            if (queueOfCrossSectionGroup.Count > homogeneousWidgetTypes.Count) {
                typeToDelete = queueOfCrossSectionGroup.RemoveLast(true);
            }

            if (typeToDelete != null) {
                DeleteWidgetObject((CrossSectionType)typeToDelete, false);
                ChangeMenuWidgetIdOnDelete((CrossSectionType)typeToDelete, crossSectionGroupType);
            }
            if(nextType != null) {
                // For a remote spawn, nothing happens while the menu is not open. Otherwise a menu
                // widget is created if there is none, or the existing one is retyped; a local
                // detach always creates a fresh menu widget.
                if (isFromMultiuser) {
                    if (_crossSectionGuiController.CrossSectionWidgetMenu == null) {
                        return;
                    }
                    if (SpawnedWidgetsInMenu[crossSectionGroupType] == null) {
                        _crossSectionGuiController.CreateWidgetForMenu((CrossSectionType)nextType);
                    } else {
                        SpawnedWidgetsInMenu[crossSectionGroupType].WidgetType = (CrossSectionType)nextType;
                    }
                }
                else {
                    _crossSectionGuiController.CreateWidgetForMenu((CrossSectionType)nextType);
                }
            }
        }

        /// <summary>
        /// Switch spawned widget id
        /// </summary>
        void SwitchMenuWidgetId(CrossSectionGroupType groupType) {
            // Swaps the menu widget between Box and Box2 or between Sphere and Sphere2. The plane
            // group and an empty menu slot are left unchanged.
            CrossSectionWidget spawnedWidget = null;

            if (SpawnedWidgetsInMenu[groupType] == null) {
                return;
            }
            spawnedWidget = SpawnedWidgetsInMenu[groupType];
            CrossSectionType spawnedWidgetType = spawnedWidget.WidgetType;

            // BoxGroup
            if (groupType == CrossSectionGroupType.BoxGroup) {
                if (spawnedWidgetType == CrossSectionType.Box) {
                    SpawnedWidgetsInMenu[groupType].WidgetType = CrossSectionType.Box2;
                }
                else if (spawnedWidgetType == CrossSectionType.Box2) {
                    SpawnedWidgetsInMenu[groupType].WidgetType = CrossSectionType.Box;
                }
            }
            // SphereGroup
            if (groupType == CrossSectionGroupType.SphereGroup) {
                if (spawnedWidgetType == CrossSectionType.Sphere) {
                    SpawnedWidgetsInMenu[groupType].WidgetType = CrossSectionType.Sphere2;
                }
                else if (spawnedWidgetType == CrossSectionType.Sphere2) {
                    SpawnedWidgetsInMenu[groupType].WidgetType = CrossSectionType.Sphere;
                }
            }
        }

        /// <summary>
        /// With a non-empty queue, the type after the queue's first item is chosen; for example
        /// queue [Box] with types [Box, Box2] gives Box2. With an empty queue, the group's first
        /// type is chosen.
        /// </summary>
        public CrossSectionType SelectWidgetTypeToCreate(WidgetPrefabTypeContainer widgetPrefabType) {
            var widgetTypeQueue = GetQueueForCrossSectionGroup(widgetPrefabType.CrossSectionGroupType);
            CrossSectionType widgetType;
            if (widgetTypeQueue.Count > 0) {
                widgetType = widgetPrefabType.HomogeneousWidgetTypes.Next(widgetTypeQueue.FirstItem());
            }
            else {
                widgetType = widgetPrefabType.HomogeneousWidgetTypes.FirstItem();
            }
            return widgetType;
        }

        /// <summary>
        /// Same result as GetCrossSectionGroupType, but found through the prefab container that
        /// lists the type.
        /// </summary>
        CrossSectionGroupType GetCrossSectionWidgetGroup(CrossSectionType crossSectionType) {
            return GetWidgetPrefabTypeContainer(crossSectionType).CrossSectionGroupType;
        }

        /// <summary>
        /// returns all active widget objects
        /// </summary>
        /// <returns></returns>
        public List<Transform> GetActiveWidgetObjects() {
            // Returns a new empty list when no widget is live.
            CrossSectionWidget[] activeWidgets = _activeCrossSectionWidgets.ToValuesArray();
            if (activeWidgets.Length == 0) {
                return new List<Transform>();
            }

            return activeWidgets.Select(i => i.transform).ToList();
        }

        /// <summary>
        /// Returns active objects of a given group type
        /// </summary>
        /// <param name="groupType"></param>
        /// <returns></returns>
        public List<CrossSectionType> GetActiveWidgetsOfGroupType(CrossSectionGroupType groupType) {
            // Keeps the group's homogeneous order and only the types with a live widget; for
            // example Box2 alone gives [Box2].
            var homogeneousWidgetTypes = GetHomogeneousWidgetTypes(groupType);
            List<CrossSectionType> activeWidgets = homogeneousWidgetTypes.Where(type => _activeCrossSectionWidgets.ContainsKey(type)).ToList();
            return activeWidgets;
        }

        /// <summary>
        /// Stops at the first locked widget; an empty group gives false.
        /// </summary>
        public bool IsAnyActiveWidgetOfGroupTypeLocked(CrossSectionGroupType groupType) {
            List<CrossSectionWidget> activeWidgets = GetActiveWidgetsOfGroup(groupType);
            foreach(var widget in activeWidgets) {
                if(widget.LockUi)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns widgets in homogeneous-type order, which GetWidgetWithIdNumber and the deletion
        /// prompt depend on.
        /// </summary>
        List<CrossSectionWidget> GetActiveWidgetsOfGroup(CrossSectionGroupType groupType) {
            List<CrossSectionType> homogeneousWidgetTypes = GetHomogeneousWidgetTypes(groupType);
            List<CrossSectionWidget> result = new List<CrossSectionWidget>();
            foreach (var type in homogeneousWidgetTypes) {
                bool isActiveObject = _activeCrossSectionWidgets.ContainsKey(type);
                if (isActiveObject) {
                    result.Add(_activeCrossSectionWidgets[type]);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first prefab container that lists the type. An unknown type logs an error
        /// and is treated as BoxGroup.
        /// </summary>
        public CrossSectionGroupType GetCrossSectionGroupType(CrossSectionType type) {
            foreach (var widgetPrefabTypeContainer in _crossSectionGuiController.GetWidgetPrefabTypeContainerList()) {
                if (widgetPrefabTypeContainer.HomogeneousWidgetTypes.Contains(type)) {
                    return widgetPrefabTypeContainer.CrossSectionGroupType;
                }
            }
            Debug.LogError($"CrossSectionGroupType for {type} not found.");
            return CrossSectionGroupType.BoxGroup;
        }

        /// <summary>
        /// Move newly created widget in AresSpace->CrossSectionGroup disabled WidgetIdObjects
        /// </summary>
        void MoveWidgetInActiveAresSpace(Transform widgetTransform) {
            // Assigning Transform.parent keeps the world pose and recomputes the local values, so
            // callers that restore saved local values must assign them after this call.
            AresSpace activeSpace = _sceneManagementMediator.SceneObjectRegistry.ActiveSpace;
            widgetTransform.parent = activeSpace.CrossSectionRoot;
        }

        /// <summary>
        /// Handler for cross section removal
        /// </summary>
        public void OnCrossSectionDeleted(CrossSectionWidget widget, bool isSync = true) {
            // Does not destroy the object; it deactivates the container, updates shading and undo,
            // and drops the widget from the live dictionary. With isSync false the state is not
            // broadcast; the host still updates the visualizer then, while a client does not.
            if (widget == null) {
                Debug.LogError("CrossSectionWidget is null");
                return;
            }

            CrossSectionType widgetType = widget.WidgetType;
            CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[widgetType];

            if (widgetContainer == null) {
                Debug.LogError("WidgetToolNetworkContainer is null");
                return;
            }

            if (_multiUserService == null) {
                Debug.LogError("_multiUserService is null");
                return;
            }

            if (_multiUserService.Role != MultiUserRole.Client) {
                CrossSectionToolNetworkData beforeData = new CrossSectionToolNetworkData(widgetContainer);
                widgetContainer.IsActive = false;

                // update the network container
                if (isSync) {
                    if (_multiUserService.IsInSession) {
                        widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
                    }
                    widgetContainer.UpdateStateMultiuser();
                }

                UpdateShaderVisualizer(widgetContainer);

                CrossSectionToolNetworkData afterData = new CrossSectionToolNetworkData(widgetContainer);

                if (_undoRedoMediator != null) {
                    _undoRedoMediator.Actions.LogAction(new UndoableCrossSectionAction(beforeData, afterData, HandleUndoRedo, this));
                } else {
                    Debug.LogError("_undoRedoMediator is null");
                }
                // Cancel if OnCrossSectionReleased is triggered after deletion.
                _lastPickedWidgetContainerData[widgetType] = null;
            }
            else {
                _multiUserService.RemoteMethod(this, nameof(RPC_StoreBeforeStateOnHost), (int)widgetType);

                widgetContainer.IsActive = false;

                // update the network container
                if (isSync) {
                    if (_multiUserService.IsInSession) {
                        widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
                    }
                    widgetContainer.UpdateStateMultiuser();
                    UpdateShaderVisualizer(widgetContainer);
                }

                _multiUserService.RemoteMethod(this, nameof(RPC_LogUserAction), (int)widgetType);
            }

            // Runs in both branches, so the type stops counting as live even on a client whose
            // undo step is logged remotely.
            _activeCrossSectionWidgets.RemoveIfExist(widgetType);
        }

        /// <summary>
        /// Handler for position update. We send the data to the shader from here,
        /// since it's driven by the magnetics.
        /// </summary>
        public void OnCrossSectionPositionUpdate(CrossSectionWidget widget) {
            // Overwrites or adds the live entry, so a moved widget is kept for scene saving even
            // if it was missing from the dictionary.
            UpdateWidgetShader(widget);

            // update widget dictionary for scene serialization
            _activeCrossSectionWidgets[widget.WidgetType] = widget;
        }

        /// <summary>
        /// Sends the container's state through ToCrossSectionVisualizeSetupContainer(true) into the
        /// visualizer's non-mode-specific slot.
        /// </summary>
        void UpdateShaderVisualizer(CrossSectionToolNetworkContainer networkContainer) {
            if(_objectVisualizer == null) {
                Debug.LogError("_objectVisualizer is null");
                return;
            }
            var setupContainer = networkContainer.ToCrossSectionVisualizeSetupContainer(true);
            _objectVisualizer.SetValueToNoModeSpecificVisualizer(setupContainer);
        }
        #endregion

        #region Network Updates
        /// <summary>
        /// Deselects widget for other user.
        /// </summary>
        void WidgetContainer_ContainerManipulatedByOtherUser(CrossSectionType type, bool draggedByOther) {
            // While another user drags the type, its collider is off so the local user cannot grab
            // it at the same time.
            SetWidgetColliderEnabled(type, !draggedByOther);
        }
        /// <summary>
        /// Changes this instance made itself are skipped. For remote ones, the group flag is
        /// replaced with the remote side (Inside maps to true) and the alignment dropdowns follow
        /// the remote values. An inactive container only updates the button and folds id 2 into id
        /// 1 when its clipping changed. An existing widget takes the remote transform, and a new
        /// one is created unlocked, counted against the group queue and registered; the visualizer
        /// is refreshed last.
        /// </summary>
        void WidgetContainer_ContainerUpdated(CrossSectionToolNetworkContainer widgetToolNetworkContainer) {
            if(IsMyOwnConnectionId(widgetToolNetworkContainer.CurrentOwnerNetworkID)) {
                return;
            }

            CrossSectionToolNetworkData widgetData = widgetToolNetworkContainer.ToWidgetNetworkData();
            CrossSectionGroupType crossSectionGroupType = GetCrossSectionGroupType(widgetData.CrossSectionType);

            WidgetGroupClippingFlags.Remove(crossSectionGroupType);
            WidgetGroupClippingFlags.Add(crossSectionGroupType, widgetData.ClippingSide == ClippingSide.Inside);

            UpdateWidgetAlignmentDropdownGui(widgetData);

            if (widgetData.IsActive is false) {
                if (widgetData.IsClipingChanged) {
                    UpdateClippingButtonText(crossSectionGroupType);
                    RemoveWidgetId2InAresSpace(crossSectionGroupType);
                }
                return;
            }

            CrossSectionWidget widget = null;

            if (widgetData.IsNewWidget is false) {
                if (_activeCrossSectionWidgets.ContainsKey(widgetData.CrossSectionType)) {
                    widget = _activeCrossSectionWidgets[widgetData.CrossSectionType];
                    SetWidgetProperty(widget, widgetData);
                }

                if (widgetData.IsClipingChanged) {
                    UpdateClippingSideFromMultiuser(crossSectionGroupType, widgetData.ClippingSide == ClippingSide.Inside);
                }
            }
            else {
                widget = CreateWidget(widgetData.CrossSectionType);
                SetWidgetProperty(widget, widgetData);
                widget.SetLockUIState(false);

                print("Remote user created widget of type: " + widget.WidgetType);
                ProcessWidgetSpawningAndDeletion(widget.WidgetType, isFromMultiuser: true);
                _activeCrossSectionWidgets.AddOrUpdate(widgetData.CrossSectionType, widget);
            }

            UpdateShaderVisualizer(widgetToolNetworkContainer);
        }
        /// <summary>
        /// The client calls this function to ask the host to store its network data before modification in order to log user action.
        /// </summary>
        /// <param name="crossSectionTypeIndex"></param>
        void RPC_StoreBeforeStateOnHost(int crossSectionTypeIndex) {
            // Only the host acts: it snapshots its own copy of the container so the client's
            // change can later be logged with a correct before state.
            if(_multiUserService.Role != MultiUserRole.Host) {
                return;
            }

            CrossSectionType crossSectionType = (CrossSectionType)crossSectionTypeIndex;
            CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[crossSectionType];
             _lastPickedWidgetContainerData[crossSectionType] = new CrossSectionToolNetworkData(widgetContainer);
        }
        /// <summary>
        /// The client calls this function to ask the host to log its user action.
        /// </summary>
        /// <param name="crossSectionTypeIndex"></param>
        void RPC_LogUserAction(int crossSectionTypeIndex) {
            // The host logs a step only when a snapshot from RPC_StoreBeforeStateOnHost is
            // pending, then clears it so the same step is not logged twice.
            if (_multiUserService.Role != MultiUserRole.Host) {
                return;
            }

            CrossSectionType crossSectionType = (CrossSectionType)crossSectionTypeIndex;
            if (_lastPickedWidgetContainerData[crossSectionType] is CrossSectionToolNetworkData beforeData) {
                CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[crossSectionType];
                CrossSectionToolNetworkData afterData = new CrossSectionToolNetworkData(widgetContainer);
                _undoRedoMediator.Actions.LogAction(new UndoableCrossSectionAction(beforeData, afterData, HandleUndoRedo, this));

                _lastPickedWidgetContainerData[crossSectionType] = default;
            }
        }

        /// <summary>
        /// The sender skips its own broadcast. Other instances delete their live widget of that
        /// type through the widget's DeleteButton(false, false) and, on request, fold id 2 into id
        /// 1.
        /// </summary>
        void RPC_DeleteCrossSectionWidget(int widgetTypeIndex, bool isRemoveId2, int senderConnectionId) {
            if(IsMyOwnConnectionId(senderConnectionId)) {
                return;
            }
            CrossSectionType crossSectionType = (CrossSectionType)widgetTypeIndex;
            if (_activeCrossSectionWidgets.IsValidKeyAndValue(crossSectionType, out CrossSectionWidget widget, true)) {
                widget.DeleteButton(false, false);
                if (isRemoveId2)
                    RemoveWidgetId2InAresSpace(widget.GroupType);
            }
        }
        /// <summary>
        /// Does nothing outside a session. The local connection id goes along so that receivers can
        /// tell whether they are the sender.
        /// </summary>
        public void DeleteWidgetInMultiUser(CrossSectionType widgetType, bool isRemoveId2) {
            if(_multiUserService == null) {
                Debug.LogError("_multiUserService is null, returning.");
                return;
            }

            if(_multiUserService.IsInSession==false) {
                return;
            }
            int senderConnectionId = _multiUserService.LocalConnectionId;

            _multiUserService.RemoteMethod(this, nameof(RPC_DeleteCrossSectionWidget), (int)widgetType, isRemoveId2, senderConnectionId);
        }
        public bool IsMyOwnConnectionId(int connectionId) {
            return connectionId == _multiUserService.LocalConnectionId;
        }
        
        /// <summary>
        /// The issuer skips its own request, and the clear runs with isSync false so receivers do
        /// not broadcast it again.
        /// </summary>
        void ClearAllWidgetsFromMultiuser(int issuerId) {
            if(issuerId == _multiUserService.LocalConnectionId) {
                return;
            }
            ClearAllActiveWidgets(false);
        }

        void HandleUndoRedo(CrossSectionToolNetworkData fromData, CrossSectionToolNetworkData toData) {
            // Undo or redo applies to the active widget of that type, and undoing a deletion creates
            // the widget again. Otherwise the step is skipped.
            bool undoesDeletion = !fromData.IsActive && toData.IsActive;
            if(!_activeCrossSectionWidgets.TryGetValue(toData.CrossSectionType, out CrossSectionWidget widget) && !undoesDeletion) {
                return;
            }

            // A client stops here, so only the host or a standalone instance applies undo/redo to
            // containers and widgets.
            if(_multiUserService.Role == MultiUserRole.Client) {
                return;
            }

            bool isNewWidget = widget == null;
            if (isNewWidget) {
                widget = CreateWidget(toData.CrossSectionType);
                _activeCrossSectionWidgets[toData.CrossSectionType] = widget;
                // The deletion gave the menu's widget this id, so it takes the other id again.
                if (SpawnedWidgetsInMenu.IsValidKeyAndValue(widget.GroupType, out CrossSectionWidget menuWidget, false) && menuWidget.WidgetType == widget.WidgetType) {
                    SwitchMenuWidgetId(widget.GroupType);
                }
            }

            // For example, undoing a deletion gives from inactive and to active, so the widget is
            // rebuilt above, the container is restored and broadcast with isNewWidget true, and
            // the transform is applied below. Redoing it gives from active and to inactive, so the
            // object is destroyed after the broadcast.
            CrossSectionToolNetworkContainer container = WidgetToolNetworkContainers[toData.CrossSectionType];
            if(_multiUserService.IsInSession) {
                container.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
            }
            toData.ApplyTo(container);
            container.UpdateStateMultiuser(isNewWidget);
            UpdateShaderVisualizer(container);
            // Redoing a deletion deletes the widget again.
            if (fromData.IsActive && !toData.IsActive) {
                DeleteWidgetObject(toData.CrossSectionType, false);
                return;
            }
            SetWidgetProperty(widget, toData);

            if (_multiUserService.Role == MultiUserRole.Host) {
                container.SyncTransform();
            }
        }

        #endregion
        /// <summary>
        /// Shaders are disabled first because that step walks the live dictionary's keys, which are
        /// cleared afterwards. No undo steps are recorded for this clear.
        /// </summary>
        public void ClearAllActiveWidgets(bool isSync = true) {
            DisableAllActiveWidgetsShaders(isSync); // Disable shader visualizer first
            DeleteActiveWidgets();
            _activeCrossSectionWidgets.Clear();
            if(isSync)
                SyncClearAllWidgets();
        }
        /// <summary>
        /// Outside a session nothing is sent; the issuer's id travels with the call so the issuer
        /// ignores it.
        /// </summary>
        void SyncClearAllWidgets() {
            if(_multiUserService == null || (_multiUserService.IsInSession==false)) {
                return;
            }
            _multiUserService.RemoteMethod(this, nameof(ClearAllWidgetsFromMultiuser), _multiUserService.LocalConnectionId);
        }
        /// <summary>
        /// Skips entries whose widget is already destroyed or missing.
        /// </summary>
        void DeleteActiveWidgets() {
            foreach (var typeWidgetPair in _activeCrossSectionWidgets) {
                CrossSectionWidget widget = typeWidgetPair.Value;
                if(widget!=null)
                    UnityEngine.Object.Destroy(widget.gameObject);
            }
        }

        /// <summary>
        /// Disable visualizer (Shared, can be accessed by multiple users)
        /// </summary>
        void DisableAllActiveWidgetsShaders(bool isSync) {
            // Iterates a key snapshot; each container is deactivated and, only with isSync,
            // broadcast, and every one is re-sent to the visualizer.
            foreach (var type in _activeCrossSectionWidgets.ToKeysArray()) {
                CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[type];
                widgetContainer.IsActive = false;

                if(isSync) {
                    if (_multiUserService.IsInSession) {
                        widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
                    }
                    widgetContainer.UpdateStateMultiuser();
                }
                UpdateShaderVisualizer(widgetContainer);
            }
        }
        
        /// <summary>
        /// Disable visualizer (not local)
        /// </summary>
        public void DisableAllNonActiveWidgetShaders() {
            // Takes every CrossSectionType value minus the live ones and deactivates, broadcasts
            // and clears the shader for each; a container must exist for every enum value.
            var widgetTypes = EnumUtil.GetEnumToArray<CrossSectionType>().ToList();
            var activeWidgetTypes = _activeCrossSectionWidgets.ToKeysArray();
            if (activeWidgetTypes.IsValidList()) {
                widgetTypes.RemoveRange(activeWidgetTypes);
            }
            foreach (var type in widgetTypes) {
                CrossSectionToolNetworkContainer widgetContainer = WidgetToolNetworkContainers[type];
                widgetContainer.IsActive = false;
                if (widgetContainer != null) {
                    if (_multiUserService != null && _multiUserService.IsInSession) {
                        widgetContainer.CurrentOwnerNetworkID = _multiUserService.LocalConnectionId;
                    }
                    widgetContainer.UpdateStateMultiuser();
                    UpdateShaderVisualizer(widgetContainer);
                } else {
                    Debug.LogError("WidgetToolNetworkContainer is null");
                }
            }
        }
        /// <summary>
        /// The widget is parented to the app world first, because network data holds positions
        /// relative to that transform.
        /// </summary>
        void SetWidgetProperty(CrossSectionWidget widget, CrossSectionToolNetworkData widgetData) {
            var widgetParent = GetAppWorldTransform();

            Transform widgetTransform = widget.transform;
            widgetTransform.SetParent(widgetParent);
            widgetTransform.localPosition = widgetData.Position;
            widgetTransform.localRotation = widgetData.Rotation;
            widgetTransform.localScale = widgetData.Scale;
            widget.IsActive = widgetData.IsActive;
        }

        /// <summary>
        /// Returns null with an error when no prefab container matches the group.
        /// </summary>
        List<CrossSectionType> GetHomogeneousWidgetTypes(CrossSectionGroupType groupType) {
            foreach (var widgetPrefabTypeContainer in _crossSectionGuiController.GetWidgetPrefabTypeContainerList()) {
                if (widgetPrefabTypeContainer.CrossSectionGroupType == groupType) {
                    return widgetPrefabTypeContainer.HomogeneousWidgetTypes;
                }
            }
            Debug.LogError($"HomogeneousWidgetTypes for {groupType} not found.");
            return null;
        }
        /// <summary>
        /// Returns null with an error when no prefab container matches the group.
        /// </summary>
        WidgetPrefabTypeContainer GetWidgetPrefabTypeContainer(CrossSectionGroupType groupType) {
            foreach (var widgetPrefabTypeContainer in _crossSectionGuiController.GetWidgetPrefabTypeContainerList()) {
                if (widgetPrefabTypeContainer.CrossSectionGroupType == groupType) {
                    return widgetPrefabTypeContainer;
                }
            }
            Debug.LogError($"WidgetPrefabTypeContainer for {groupType} not found.");
            return null;
        }

        /// <summary>
        /// Returns the first prefab container whose homogeneous types include the type, or null
        /// with an error.
        /// </summary>
        public WidgetPrefabTypeContainer GetWidgetPrefabTypeContainer(CrossSectionType type) {
            foreach (var widgetPrefabTypeContainer in _crossSectionGuiController.GetWidgetPrefabTypeContainerList()) {
                if (widgetPrefabTypeContainer.HomogeneousWidgetTypes.Contains(type)) {
                    return widgetPrefabTypeContainer;
                }
            }
            Debug.LogError($"WidgetPrefabTypeContainer for {type} not found.");
            return null;
        }

        /// <summary>
        /// Creates new CrossSection widget of the given type
        /// </summary>
        /// <returns></returns>
        CrossSectionWidget CreateWidget(CrossSectionType type) {
            // The new widget is placed under the app world transform and is not registered as
            // live; callers add it to _activeCrossSectionWidgets themselves.
            CrossSectionWidgetSetupContainer setupContainer = GetSetupContainer(type);
            WidgetPrefabTypeContainer widgetPrefabTypeContainer = GetWidgetPrefabTypeContainer(type);
            CrossSectionWidgetsGUIActions guiActions = _crossSectionGuiController.GetCrossSectionWidgetsGUIActions();

            var widgetParent = GetAppWorldTransform();

            return CreateWidget(widgetPrefabTypeContainer.Widget, setupContainer, guiActions, widgetParent);
        }
        CrossSectionWidget CreateWidget(CrossSectionWidget prefab, CrossSectionWidgetSetupContainer widgetSetupContainer, CrossSectionWidgetsGUIActions guiActions, Transform widgetParent = null) {

            // The start pose is set before Initialize, so the widget initializes at its start
            // local position and rotation.
            CrossSectionWidget widget = UnityEngine.Object.Instantiate(prefab, widgetParent);

            Transform widgetTransform = widget.transform;
            widgetTransform.localPosition = widgetSetupContainer.StartLocalPosition;
            widgetTransform.localRotation = widgetSetupContainer.StartLocalRotation;

            widget.Initialize(widgetSetupContainer, guiActions);
            return widget;
        }

        public CrossSectionWidgetSetupContainer GetSetupContainer(CrossSectionType type) {
            WidgetPrefabTypeContainer prefabTypeContainer = GetWidgetPrefabTypeContainer(type);
            // Start pose, scale and group come from the prefab container; the detach distance
            // comes from the GUI profile's MinimumDetachDistance.
            CrossSectionWidgetSetupContainer setupContainer = new CrossSectionWidgetSetupContainer {
                StartLocalPosition = prefabTypeContainer.StartLocalPosition,
                StartLocalRotation = prefabTypeContainer.StartLocalRotation,
                StartLocalScalation = prefabTypeContainer.StartLocalScalation,
                Type = type,
                GroupType = prefabTypeContainer.CrossSectionGroupType,
                Distance = _crossSectionGuiController.GetCrossSectionWidgetsGUIProfile().MinimumDetachDistance,
                AdditionalDetachLocalScalation = prefabTypeContainer.AdditionalDetachLocalScalation
            };
            return setupContainer;
        }

        /// <summary>
        /// Id 1 is a type whose name holds no digit (Box, Sphere), and id 2 one whose name does
        /// (Box2, Sphere2). The first match in list order is returned, so [Box, Box2] with id 2
        /// gives Box2. An id outside 1 or 2 only logs an error before the search runs, and no match
        /// returns null.
        /// </summary>
        CrossSectionWidget GetWidgetWithIdNumber(int idNumber, List<CrossSectionWidget> widgetList) {
            if (idNumber < 1 || idNumber > 2) {
                Debug.LogError("Invalid idNumber, value can be either 1 or 2");
            }
            foreach (CrossSectionWidget widget in widgetList) {
                string widgetName = widget.WidgetType.ToString();
                if (StringUtil.IsContainNumber(widgetName) && idNumber == 2) {
                    return widget;
                }
                if (!StringUtil.IsContainNumber(widgetName) && idNumber == 1) {
                    return widget;
                }
            }
            Debug.LogError("Not found widget");
            return null;
        }

        /// <summary>
        /// Change spawned widget id to inital id. e.g. Box2=>Box
        /// </summary>
        public void ChangeMenuWidgetIdOnDelete(CrossSectionType type, CrossSectionGroupType groupType) {
            // In box and sphere groups, the menu widget takes the deleted type so that id is
            // offered next; for example deleting Box while the menu shows Box2 turns the menu
            // widget into Box.
            if (SpawnedWidgetsInMenu.IsValidKeyAndValue(groupType, out _, false) == false) {
                return;
            }
            CrossSectionWidget spawnedWidget = SpawnedWidgetsInMenu[groupType];

            if (groupType == CrossSectionGroupType.BoxGroup || groupType == CrossSectionGroupType.SphereGroup) {
                if (type != spawnedWidget.WidgetType) {
                    spawnedWidget.WidgetType = type;
                }
            }
        }

        /// <summary>
        /// Acts only when the group has live widgets and does not set ClippingSide itself, because
        /// the remote side already changed the containers. Inside clipping with the GUI open moves
        /// the menu widget to id 2 when id 1 is live. Outside clipping with other than exactly two
        /// live widgets folds id 2 into id 1. The button text and the group's visualizer entries
        /// are refreshed at the end.
        /// </summary>
        void UpdateClippingSideFromMultiuser(CrossSectionGroupType widgetGroup, bool isClipInside) {
            var activeWidgetsOfWidgetGroup = GetActiveWidgetsOfGroupType(widgetGroup);

            if (activeWidgetsOfWidgetGroup.IsValidList()) {
                if (IsBoxOrSphereGroup(widgetGroup)) {
                    if (isClipInside) {
                        // Switch spawned Widget to Widget2
                        if (_crossSectionGuiController.IsOpened) {
                            CrossSectionWidget spawnedWidget = SpawnedWidgetsInMenu[widgetGroup];
                            if (_activeCrossSectionWidgets.ContainsKey(CrossSectionType.Box) && spawnedWidget.WidgetType == CrossSectionType.Box) {
                                spawnedWidget.WidgetType = CrossSectionType.Box2;
                            }
                            else if (_activeCrossSectionWidgets.ContainsKey(CrossSectionType.Sphere) && spawnedWidget.WidgetType == CrossSectionType.Sphere) {
                                spawnedWidget.WidgetType = CrossSectionType.Sphere2;
                            }
                        }
                    }
                    else if (activeWidgetsOfWidgetGroup.Count != 2) { // clicked outside
                        RemoveWidgetId2InAresSpace(widgetGroup);
                    }
                }
                UpdateClippingButtonText(widgetGroup);
                if (widgetGroup == CrossSectionGroupType.BoxGroup) {
                    var box = WidgetToolNetworkContainers[CrossSectionType.Box];
                    UpdateShaderVisualizer(box);
                    var box2 = WidgetToolNetworkContainers[CrossSectionType.Box2];
                    UpdateShaderVisualizer(box2);
                }
                else if (widgetGroup == CrossSectionGroupType.SphereGroup) {
                    var sphere = WidgetToolNetworkContainers[CrossSectionType.Sphere];
                    UpdateShaderVisualizer(sphere);
                    var sphere2 = WidgetToolNetworkContainers[CrossSectionType.Sphere2];
                    UpdateShaderVisualizer(sphere2);
                }
                else if (widgetGroup == CrossSectionGroupType.PlaneGroup) {
                    var plane = WidgetToolNetworkContainers[CrossSectionType.Plane];
                    UpdateShaderVisualizer(plane);
                }
            }
        }
        /// <summary>
        /// Local counterpart of UpdateClippingSideFromMultiuser. Switching a box or sphere group to
        /// outside with two live widgets shows their numbers and the prompt, which
        /// DeleteFirstWidget, DeleteSecondWidget or CancelDeletion answers; with one live widget it
        /// folds id 2 into id 1. Every type of the group then gets the side through
        /// SetClippingSide, including types with no live widget.
        /// </summary>
        void UpdateClippingSide(CrossSectionGroupType widgetGroup, bool isClipInside) {
            var activeWidgetsOfWidgetGroup = GetActiveWidgetsOfGroupType(widgetGroup);
            var activeWidgetsOfGroup = GetActiveWidgetsOfGroup(widgetGroup);

            if (activeWidgetsOfWidgetGroup.IsValidList()) {
                if (IsBoxOrSphereGroup(widgetGroup)) {
                    if (isClipInside) {
                        // Switch spawned Widget to Widget2
                        if (_crossSectionGuiController.IsOpened) {
                            CrossSectionWidget spawnedWidget = SpawnedWidgetsInMenu[widgetGroup];
                            if (_activeCrossSectionWidgets.ContainsKey(CrossSectionType.Box) && spawnedWidget.WidgetType == CrossSectionType.Box) {
                                spawnedWidget.WidgetType = CrossSectionType.Box2;
                            }
                            else if (_activeCrossSectionWidgets.ContainsKey(CrossSectionType.Sphere) && spawnedWidget.WidgetType == CrossSectionType.Sphere) {
                                spawnedWidget.WidgetType = CrossSectionType.Sphere2;
                            }
                        }
                    }
                    else { // clicked outside
                        if (activeWidgetsOfWidgetGroup.Count == 2) {
                            SetEnableWidgetNumberTexts(true, widgetGroup);
                            bool insideFlag = GetWidgetGroupClipInsideFlag(widgetGroup);
                            if (insideFlag == false) { // Changed outer flag.
                                // show canvas > ask to delete first, second or cancel
                                _currentDeletionWidgetGroup = widgetGroup;
                                _currentDeletionActiveWidgetsOfGroup = activeWidgetsOfGroup;
                                _crossSectionPanelMediator.ShowNotificationOutsideClippingLimitation();
                            }
                        }
                        else {
                            UpdateClippingButtonText(widgetGroup);
                            RemoveWidgetId2InAresSpace(widgetGroup);
                        }
                    }
                }

                if (widgetGroup == CrossSectionGroupType.BoxGroup) {
                    SetClippingSide(CrossSectionType.Box, isClipInside);
                    SetClippingSide(CrossSectionType.Box2, isClipInside);
                }
                else if (widgetGroup == CrossSectionGroupType.SphereGroup) {
                    SetClippingSide(CrossSectionType.Sphere, isClipInside);
                    SetClippingSide(CrossSectionType.Sphere2, isClipInside);
                }
                else if (widgetGroup == CrossSectionGroupType.PlaneGroup) {
                    SetClippingSide(CrossSectionType.Plane, isClipInside);
                }
            }
            else {
                // With no live widget in the group, the side is still stored and broadcast, but
                // the visualizer is left unchanged.
                if (widgetGroup == CrossSectionGroupType.BoxGroup) {
                    SetClippingSide(CrossSectionType.Box, isClipInside, false);
                    SetClippingSide(CrossSectionType.Box2, isClipInside, false);
                }
                else if (widgetGroup == CrossSectionGroupType.SphereGroup) {
                    SetClippingSide(CrossSectionType.Sphere, isClipInside, false);
                    SetClippingSide(CrossSectionType.Sphere2, isClipInside, false);
                }
                else if (widgetGroup == CrossSectionGroupType.PlaneGroup) {
                    SetClippingSide(CrossSectionType.Plane, isClipInside, false);
                }
            }
        }
        /// <summary>
        /// Deletes the widget whose name holds no digit through its DeleteButton(true, true), then
        /// folds the remaining id 2 widget into id 1 and hides the numbers. A null result from
        /// GetWidgetWithIdNumber is skipped by IsValid(true).
        /// </summary>
        public void DeleteFirstWidget() {
            if (_currentDeletionActiveWidgetsOfGroup == null)
                return;
            CrossSectionWidget widgetToBeDeleted = GetWidgetWithIdNumber(1, _currentDeletionActiveWidgetsOfGroup);

            if (widgetToBeDeleted.IsValid(true)) {
                widgetToBeDeleted.DeleteButton(true, true);
            }

            RemoveWidgetId2InAresSpace(_currentDeletionWidgetGroup);
            SetEnableWidgetNumberTexts(false, _currentDeletionWidgetGroup);
        }
        /// <summary>
        /// Same steps as DeleteFirstWidget for the widget whose name holds a digit.
        /// </summary>
        public void DeleteSecondWidget() {
            if (_currentDeletionActiveWidgetsOfGroup == null)
                return;
            CrossSectionWidget widgetToBeDeleted = GetWidgetWithIdNumber(2, _currentDeletionActiveWidgetsOfGroup);
            if (widgetToBeDeleted.IsValid(true)) {
                widgetToBeDeleted.DeleteButton(true, true);
            }

            RemoveWidgetId2InAresSpace(_currentDeletionWidgetGroup);
            SetEnableWidgetNumberTexts(false, _currentDeletionWidgetGroup);
        }
        /// <summary>
        /// Flips the group's flag back through ToggleWidgetGroupClipFlag and hides the numbers,
        /// leaving both widgets live.
        /// </summary>
        public void CancelDeletion() {
            if (_currentDeletionActiveWidgetsOfGroup == null)
                return;
            ToggleWidgetGroupClipFlag(_currentDeletionWidgetGroup);
            SetEnableWidgetNumberTexts(false, _currentDeletionWidgetGroup);
        }
        /// <summary>
        /// While the GUI is open, a menu widget holding id 2 is returned to id 1. When exactly one
        /// widget of the group is live and it holds id 2, its dictionary key and WidgetType become
        /// id 1. For example, if only Box2 remains, it becomes Box, so a later switch to outside
        /// clipping sees no pair and shows no deletion prompt. The plane group is not renamed.
        /// </summary>
        void RemoveWidgetId2InAresSpace(CrossSectionGroupType widgetGroup) {
            List<CrossSectionType> activeWidgetTypes = GetActiveWidgetsOfGroupType(widgetGroup);

            // Update spawned widget id if it is 2.
            if (_crossSectionGuiController.IsOpened) {
                CrossSectionWidget spawnedWidget = SpawnedWidgetsInMenu[widgetGroup];
                if (spawnedWidget.WidgetType == CrossSectionType.Box2) {
                    spawnedWidget.WidgetType = CrossSectionType.Box;
                }
                else if (spawnedWidget.WidgetType == CrossSectionType.Sphere2) {
                    spawnedWidget.WidgetType = CrossSectionType.Sphere;
                }
            }

            // Rename active widget2 to widget1 and update queue for avoiding second deletion notification.
            if (activeWidgetTypes.Count == 1) {
                if (_activeCrossSectionWidgets.ContainsKey(CrossSectionType.Box2) && widgetGroup == CrossSectionGroupType.BoxGroup) {
                    _activeCrossSectionWidgets.ReplaceKey(CrossSectionType.Box2, CrossSectionType.Box, true).WidgetType = CrossSectionType.Box;
                }
                else if (_activeCrossSectionWidgets.ContainsKey(CrossSectionType.Sphere2) && widgetGroup == CrossSectionGroupType.SphereGroup) {
                    _activeCrossSectionWidgets.ReplaceKey(CrossSectionType.Sphere2, CrossSectionType.Sphere, true).WidgetType = CrossSectionType.Sphere;
                }
            }
        }
        /// <summary>
        /// Shows or hides the number labels on each live widget of the group, used while the user
        /// picks which of two widgets to delete.
        /// </summary>
        void SetEnableWidgetNumberTexts(bool enable, CrossSectionGroupType widgetGroup) {
            List<CrossSectionWidget> activeWidgetOfGroup = GetActiveWidgetsOfGroup(widgetGroup);
            foreach (var widget in activeWidgetOfGroup) {
                widget.SetEnableWidgetNumberText(enable);
            }
        }

        /// <summary>
        /// Plain dictionary lookup; it throws KeyNotFoundException for a type without a container.
        /// </summary>
        public CrossSectionToolNetworkContainer GetWidgetNetworkContainer(CrossSectionType crossSectionType) {
            return _runtimeWidgetToolNetworkContainers[crossSectionType];
        }
        void UpdateClippingButtonText(CrossSectionGroupType widgetGroupType) {
            // only update GUI when GUI opened.
            if (_crossSectionGuiController.IsOpened is false)
                return;

            // Skipped while the GUI is closed or when the group has no button instance. Box and
            // sphere groups both take their labels from the Box container's strings, and the plane
            // group from the Plane container's.
            ClippingSideButton clippingSideButton = ClippingSideButton.GetClippingSideButtonInstance(widgetGroupType);

            if (clippingSideButton.IsNull())
                return;
            bool isInside = GetWidgetGroupClipInsideFlag(widgetGroupType);
            if (IsBoxOrSphereGroup(widgetGroupType)) {
                var boxNetworkContainer = GetWidgetNetworkContainer(CrossSectionType.Box);
                clippingSideButton.LocalizeStringEvent.StringReference = isInside ? boxNetworkContainer.ClippingSidePositiveString : boxNetworkContainer.ClippingSideNegativeString;
            }
            else if (widgetGroupType == CrossSectionGroupType.PlaneGroup) {
                var planeNetworkContainer = GetWidgetNetworkContainer(CrossSectionType.Plane);
                clippingSideButton.LocalizeStringEvent.StringReference = isInside ? planeNetworkContainer.ClippingSidePositiveString : planeNetworkContainer.ClippingSideNegativeString;
            }
        }

        /// <summary>
        /// These are the groups with two ids, and the only ones whose capacity and ids depend on
        /// the clipping side.
        /// </summary>
        bool IsBoxOrSphereGroup(CrossSectionGroupType crossSectionGroup) =>
            (crossSectionGroup == CrossSectionGroupType.BoxGroup || crossSectionGroup == CrossSectionGroupType.SphereGroup);

        #region Toast Message
        /// <summary>
        /// The text is resolved from the LocalizeStringEvent at call time, so it follows the
        /// current locale; the toast is shown with 2.5 as its third argument.
        /// </summary>
        void ShowToastMessage_CannotAlignLockedWidget() {
            string warningString = LocalizationUtil.LocalizedString(_cannotAlignLockedWidgetStrEvent);
            HudNotification.Instance.ToastMessageWorldspace.Show(warningString, null, 2.5f, null);
        }
        /// <summary>
        /// Same toast mechanism with the import-model text.
        /// </summary>
        public void ShowToastMessage_ImportModelToAlign() {
            string warningString = LocalizationUtil.LocalizedString(_importModelToAlignStrEvent);
            HudNotification.Instance.ToastMessageWorldspace.Show(warningString, null, 2.5f, null);
        }
        #endregion
    }
}
