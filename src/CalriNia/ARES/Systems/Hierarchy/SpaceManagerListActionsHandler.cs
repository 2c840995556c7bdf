/*
 * Turns row actions in the space manager's hierarchy list into changes to scene objects, selection
 * and scroll position. The constructor builds the delegate container the list rows call, then
 * subscribes to session creation and to remote hierarchy property updates. While a multi-user
 * session is active, each local change to element activity is bracketed by snapshots of the active
 * and inactive element sets. The pair is logged as an undoable action whose callback restores a
 * snapshot, and `_beforeActiveState` is the baseline shared by local, remote and undo/redo paths.
 * Actions that change what is visible compute a first-row index and pass it to the GUI controller.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.MultiUser.HierarchySync;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.UserActionsHistoryService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using UnityEngine;


namespace CalriNia.ARES.Systems.Hierarchy
{
    public class SpaceManagerListActionsHandler
    {
        private  SpaceManagerMediator        _spaceManagerMediator;
        private  SpaceManagerGuiController   _spaceManagerGuiController;
        /// <summary>
        /// Delegate bundle handed out through `ListActionContainer`; it is filled once in the
        /// constructor, so rows receive the handlers below.
        /// </summary>
        private  HierarchyElementsActionsContainer _listActionContainer;

        /// <summary>
        /// Baseline snapshot of active and inactive elements for the next undo entry. It stays null
        /// until a session is created or a local toggle happens in a session, and remote updates
        /// are not logged while it is null.
        /// </summary>
        private UndoRedoActiveChangeContainer _beforeActiveState;

        /// <summary>
        /// These accessors read through the mediator on every use, so they always return what the
        /// mediator holds at that moment.
        /// </summary>
        private UndoRedoMediator UndoRedoMediator => _spaceManagerMediator.UndoRedoMediator;
        private SceneViewManager SceneViewManager => _spaceManagerMediator.SceneViewManager;
        private AnnotationManager AnnotationManager => _spaceManagerMediator.AnnotationManager;
        private MeasurementManager MeasurementManager => _spaceManagerMediator.MeasurementPanelMediator.MeasurementManager;
        private SceneManagementMediator SceneManagementMediator => _spaceManagerMediator.SceneManagementMediator;
        private HandCapturePanelGUIMediator HandCapturePanelGUIMediator => _spaceManagerMediator.HandCapturePanelGUIMediator;
        private ImageTrackingHandler ImageTrackingHandler => _spaceManagerMediator.ImageTrackingHandler;

        public HierarchyElementsActionsContainer ListActionContainer => _listActionContainer;

        /// <summary>
        /// Read from the GUI controller on each access, so every handler works on whichever tree
        /// model is current when it runs.
        /// </summary>
        private TreeElementsModel _currentTreeModel => _spaceManagerGuiController.CurrentTreeModel;
        private MultiUserService MultiUserService =>_spaceManagerMediator.MultiUserService;
        private HierarchySynchronizationMediator HierarchySynchronizationMediator => _spaceManagerMediator.HierarchySynchronizationMediator;
        private AppWorldManager.AppWorldManager AppWorldManager => _spaceManagerMediator.AppWorldManager;
        

        /// <summary>
        /// The container is built before events are registered. Registration dereferences
        /// `MultiUserService` and `HierarchySynchronizationMediator`, so the mediator must already
        /// provide both.
        /// </summary>
        public SpaceManagerListActionsHandler(SpaceManagerGuiController guiController, SpaceManagerMediator mediator)
        {
            _spaceManagerGuiController = guiController;
            _spaceManagerMediator      = mediator;
            
            InitListActionContainer();
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            MultiUserService.SessionCreated      += MultiUserService_ServerStarted;
            HierarchySynchronizationMediator.RemoteHierarchyElementPropertyUpdateApplied += HierarchySyncMediator_RemoteActiveStateUpdated;
        }
        
        private void InitListActionContainer()
        {
            _listActionContainer = new HierarchyElementsActionsContainer()
            {
                JumpToParent           = Gui_JumpToParent,
                ToggleActiveState      = Gui_ToggleActiveState,
                ToggleCollapsedStatus  = Gui_ToggleCollapsedStatus,
                ToggleSelection        = Gui_ToggleSelection,
                DeleteObject           = Gui_DeleteObject, 
                RealignObject          = Gui_RealignObject,
                RealignSpaceByQr       = Gui_RealignSpaceByQr,
                RealignSpaceManually   = Gui_RealignSpaceManually
            };
        }
        
        /// <summary>
        /// Creating a session seeds the baseline, so the first remote change in that session has a
        /// before-state to be logged against.
        /// </summary>
        private void MultiUserService_ServerStarted(SessionInfo sessionInfo)
        {
            if (MultiUserService.Role != MultiUserRole.NotInSession)
            {
                
                _beforeActiveState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);
            }
        }

        /// <summary>
        /// Only changes to `ElementActiveProperty` get through. Updates to any other property type
        /// trigger neither logging nor a list refresh.
        /// </summary>
        void HierarchySyncMediator_RemoteActiveStateUpdated(System.Type changedPropertyType, bool logsUserAction)
        {
            if (changedPropertyType == typeof(ElementActiveProperty))
                OnRemoteUpdate(logsUserAction);
        }
        
        /// <summary>
        /// A remote activity change becomes an undo entry only when the sender flagged it as a user
        /// action, a session is active and a baseline exists. The list items are refreshed in every
        /// case.
        /// </summary>
        private void OnRemoteUpdate(bool logsUserAction)
        {
            if (logsUserAction && MultiUserService.Role != MultiUserRole.NotInSession&& _beforeActiveState != null)
            {
                UndoRedoActiveChangeContainer afterActionState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);
                LogUndoableAction(this, _beforeActiveState, afterActionState);
                // The baseline moves to the current state, so the next local or remote change is
                // diffed from here rather than from the old baseline.
                _beforeActiveState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);
            }
            
            
            _spaceManagerMediator.UpdateListItemsProperties();
        }

        #region GUI Callbacks

        /// <summary>
        /// Scrolls so the parent's row becomes the last visible row. For example, parent at index
        /// 12 with 5 rows gives 12 + 1 - 5 = 8, showing rows 8 to 12. If the result is zero or
        /// less, such as index 2 with 5 rows, it scrolls to 0. An element with no parent model node
        /// also scrolls to the top.
        /// </summary>
        private void Gui_JumpToParent(HierarchyTreeElement element)
        {
            if(element.ParentModelNode != null)
            {
                var targetIndex = _currentTreeModel.AllVisibleHierarchyElements.IndexOf(element.ParentHierarchyTreeNode);
                var targetListItemCount =
                    _spaceManagerGuiController.SpaceManagerGuiElement.TargetListItemCount;
                var scrollIndex = (targetIndex + 1 - targetListItemCount) > 0
                    ? (targetIndex + 1 - targetListItemCount)
                    : 0;

                UpdateListElements(scrollIndex);
            }
            else
            {
                UpdateListElements(0);
            }
        }

        /// <summary>
        /// The before snapshot is taken only in a session. Outside one, the flip still happens but
        /// nothing is logged.
        /// </summary>
        private void Gui_ToggleActiveState(HierarchyTreeElement element)
        {
            if (MultiUserService.Role != MultiUserRole.NotInSession)
            {
                _beforeActiveState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);
                    
            }     
            
            var property = element.GetProperty<ElementActiveProperty>();
            property.Value = !property.Value;
            
            if (MultiUserService.Role != MultiUserRole.NotInSession)
            {
                    
                UndoRedoActiveChangeContainer afterActionState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);
                LogUndoableAction(this, _beforeActiveState, afterActionState);
                // The after snapshot becomes the new baseline, so consecutive toggles log a chain
                // of adjacent states.
                _beforeActiveState = afterActionState;
            }
        }

        /// <summary>
        /// The role check here repeats the callers' checks, so no undo entry is ever created
        /// outside a session. The action carries both snapshots and `HandleUndoRedoActiveState` as
        /// the callback that applies one of them.
        /// </summary>
        private void LogUndoableAction(object sender, UndoRedoActiveChangeContainer before, UndoRedoActiveChangeContainer after)
        {
            if (MultiUserService.Role != MultiUserRole.NotInSession)
            {  
                var action =
                    new UndoableHierarchyTreeActiveAction(before, after,
                        HandleUndoRedoActiveState, this);
                UndoRedoMediator.Actions.LogAction.Invoke(action);                        
            }      
        }

        
        /// <summary>
        /// Applies the target snapshot `to` by comparing it with the live sets. For example, if
        /// `to` lists {A, B} as active and only A is active now, B is set to true. Elements listed
        /// as inactive in `to` that are not currently inactive are set to false. Elements already
        /// matching, or absent from the snapshot, are left alone.
        /// </summary>
        private void HandleUndoRedoActiveState(UndoRedoActiveChangeContainer from, UndoRedoActiveChangeContainer to)
        {
            var activeElementToDeactivate = to.ActiveElements.Except(ElementActiveProperty.AllActiveElements);
            var deactiveElementToActivate = to.InactiveElements.Except(ElementActiveProperty.AllInactiveElements);
            
            foreach (var element in activeElementToDeactivate)
            {
                element.GetProperty<ElementActiveProperty>().SetValue(true, true);
            }

            foreach (var element in deactiveElementToActivate)
            {
                element.GetProperty<ElementActiveProperty>().SetValue(false, true);
            }
                
            // After undo or redo, the baseline becomes the restored state, so the next change is
            // logged relative to it.
            if (MultiUserService.Role != MultiUserRole.NotInSession)
            {
                _beforeActiveState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);
            }     
        }
        

        /// <summary>
        /// `UpdateElements` must run before counting, because collapsing or expanding changes how
        /// many rows are visible.
        /// </summary>
        private void Gui_ToggleCollapsedStatus(HierarchyTreeElement element)
        {
            element.IsCollapsed = !element.IsCollapsed;

            _currentTreeModel.UpdateElements();

            var allVisibleHierarchyElementsCount =
                _currentTreeModel.AllVisibleHierarchyElements?.Count ?? 0;
            var targetListItemCount =
                _spaceManagerGuiController.SpaceManagerGuiElement.TargetListItemCount;
            // The current scroll index is clamped to the last valid start. For example, 20 visible
            // elements and 8 rows allow at most 12, so an index of 15 becomes 12. If all elements
            // fit, or the visible list is null and counts as 0, the index is 0.
            int adjustedListSize = allVisibleHierarchyElementsCount - targetListItemCount;
            var scrollIndex =
                adjustedListSize > 0
                    ? Mathf.Clamp(_spaceManagerGuiController.CurrentListIndex, 0, adjustedListSize)
                    : 0;

            UpdateListElements(scrollIndex);
        }
        
        /// <summary>
        /// With no visible elements it returns at once. Otherwise the state is set on every
        /// descendant of the visible elements that has children, and leaves are skipped.
        /// </summary>
        public void Gui_ChangeAllCollapseState(bool isCollapsed)
        {
            var currentHierarchyElements = _currentTreeModel.AllVisibleHierarchyElements;
            if (currentHierarchyElements.Count == 0)
                return;

            foreach (var element in currentHierarchyElements.SelectMany(i => i.AllChildren))
            {
                if (element.ChildCount > 0)
                    element.IsCollapsed = isCollapsed;
            }

            // Collapsing can shrink the list below the current position, so it jumps to the top.
            // Expanding keeps the current index.
            var scrollIndex = isCollapsed
                ? 0
                : _spaceManagerGuiController.CurrentListIndex;
            UpdateListElements(scrollIndex);
        }

        public void Gui_ActivateAll()
        {
            if (MultiUserService.Role != MultiUserRole.NotInSession)
            {
                _beforeActiveState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);    
            }            
            
            // `ToList` evaluates the filter once, before any `Value` is changed, so the loop walks
            // a fixed list of descendants that were not active.
            var inactiveElements = _currentTreeModel.AllVisibleHierarchyElements
                .SelectMany(i =>  i.AllChildren)
                .Where(element => !ElementActiveProperty.AllActiveElements.Contains(element))
                .ToList();

            foreach (var inactiveElement in inactiveElements)
            {
                inactiveElement.GetProperty<ElementActiveProperty>().Value = true;
            }  
            
            
            if (MultiUserService.Role != MultiUserRole.NotInSession)
            {
                UndoRedoActiveChangeContainer afterActionState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);
                LogUndoableAction(this, _beforeActiveState, afterActionState);
                _beforeActiveState = afterActionState;
            }
        }
        
        /// <summary>
        /// Visibility is reduced to the selection. Every tree node that is selected or has a
        /// selected ancestor, plus all of their ancestors, ends active, and the other nodes end
        /// inactive.
        /// </summary>
        public void Gui_ShowSelected()
        {
            if (MultiUserService.Role != MultiUserRole.NotInSession)
            {
                _beforeActiveState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);
            }
                        
            var hierarchyNodes = _currentTreeModel.Tree.HierarchyNodes;

            // This filter is true for any node that is not both selected and ancestor-selected. It
            // overlaps with `selectedElements`, which is why the passes below run in a fixed
            // order.
            var inactiveElements = hierarchyNodes
                .Where(element => !element.IsSelected || !element.IsAncestorSelected)
                .ToList();

            var selectedElements = hierarchyNodes
                .Where(element => element.IsSelected || element.IsAncestorSelected)
                .ToList();

            var parentsOfSelectedElements = selectedElements
                .SelectMany(i => i.AllParents)
                .Distinct();

            // The deactivation pass runs first, so a node in both lists ends active after the next
            // pass.
            foreach (var selectedElement in inactiveElements)
            {
                selectedElement.GetProperty<ElementActiveProperty>().Value = false;
            }

            foreach (var element in selectedElements)
            {
                element.GetProperty<ElementActiveProperty>().Value = true;
            }

            // Ancestors are activated last so the path down to each selected node stays visible.
            // `Distinct` avoids setting shared ancestors more than once.
            foreach (var parent in parentsOfSelectedElements)
            {
                parent.GetProperty<ElementActiveProperty>().Value = true;
            }
            
            
            
            if (MultiUserService.Role != MultiUserRole.NotInSession)
            {
                UndoRedoActiveChangeContainer afterActionState = new UndoRedoActiveChangeContainer(ElementActiveProperty.AllActiveElements, ElementActiveProperty.AllInactiveElements);
                LogUndoableAction(this, _beforeActiveState, afterActionState);
                _beforeActiveState = afterActionState;
            }
        }

        /// <summary>
        /// Rows whose element is inactive ignore selection clicks. The before and after sets are
        /// copied into `HashSet`s so the change event compares fixed snapshots.
        /// </summary>
        private void Gui_ToggleSelection(HierarchyTreeElement element)
        {
             if (!element.GetProperty<ElementActiveProperty>().Value)
                return; 
             
            var selectionBevore = new HashSet<HierarchyTreeElement>(ElementSelectedProperty.AllSelectedElements);
            
            var property = element.GetProperty<ElementSelectedProperty>();
            switch (_spaceManagerGuiController.CurrentSelectionMode)
            {
                case SelectionModeType.Subtract:
                    property.Value = false;
                    break;
                case SelectionModeType.New:
                    // The loop works from a queued copy of the selection rather than the live
                    // collection while each `Value` is set to false.
                    var elements = new Queue<HierarchyTreeElement>(ElementSelectedProperty.AllSelectedElements);
                    while (elements.Count > 0)
                        elements.Dequeue().GetProperty<ElementSelectedProperty>().Value = false;
                    property.Value = true;
                    break;
                case SelectionModeType.Add:
                    property.Value = true;
                    break;
                case SelectionModeType.Invert:
                    property.Value = !property.Value;
                    break;
            }
            // The event is raised for every mode, including a mode not handled by the switch,
            // where before and after are equal.
            var selectionAfter = new HashSet<HierarchyTreeElement>(ElementSelectedProperty.AllSelectedElements);
           
            var changeEvent = new SelectionChangedEventArgs(selectionBevore,selectionAfter, true);
            _spaceManagerMediator.SelectionService.OnSelectionChanged(this, changeEvent);
            
        }

        /// <summary>
        /// Dispatches by element type. Annotation, measurement and marker objects are matched by
        /// comparing their `GameObject` instance ID with that of the element's model node. When no
        /// match is found, nothing is deleted, and types not listed here are ignored.
        /// </summary>
        private void Gui_DeleteObject(HierarchyTreeElement element)
        {
            var elementType = element.HierarchyTreeElementType;
            switch (elementType)
            {
                case HierarchyTreeElementType.Model:
                {
                    var hierarchyTree = element.HierarchyTree;
                    // Models are deleted through their scene file record, so an element whose tree
                    // maps to no confirmed scene file is left in place.
                    var sceneFileInfo = GetSceneFileInfoFromTree(hierarchyTree);
                    if (sceneFileInfo == null)
                        return;

                    SceneViewManager.Gui_DeleteModel(sceneFileInfo);
                    break;
                }
                case HierarchyTreeElementType.Annotation:
                {
                    var annotationObject = AnnotationManager.AllAnnotationObjects
                                            .FirstOrDefault(i => i.gameObject.GetInstanceID() == element.ModelNode.gameObject.GetInstanceID());
                    if (annotationObject == null)
                        return;
                    
                    AnnotationManager.DeleteAnnotationObjectAsync(annotationObject);
                    break;
                }
                case HierarchyTreeElementType.Measurement:
                {
                    var measurementObject = MeasurementManager.Measurements.MeasurementObjects
                        .FirstOrDefault(i => i.gameObject.GetInstanceID() == element.ModelNode.gameObject.GetInstanceID());
                    if (measurementObject == null)
                        return;

                    var id = measurementObject.Measurement.Id;

                    MeasurementManager.DeleteMeasurementAsync(id, false);
                    break;
                }
                case HierarchyTreeElementType.Marker:
                {
                    var handSnapshot = HandCapturePanelGUIMediator.HandSnapshotList
                        .FirstOrDefault(i => i.gameObject.GetInstanceID() == element.ModelNode.gameObject.GetInstanceID());

                    if (handSnapshot != null)
                    {
                        var id = handSnapshot.HandId;
                    
                        HandCapturePanelGUIMediator.OnDeleteButtonClicked(id);        
                    }   
                    break;
                }
            }
        }

        /// <summary>
        /// Matches the instance ID of the tree's first model node against the first root of each
        /// confirmed scene file and returns the first match, or null. Both `tree.ModelNodes` and
        /// each file's `Roots` must be non-empty, or the indexing throws.
        /// </summary>
        private SceneFileInfo GetSceneFileInfoFromTree(HierarchyTree tree)
        {
            List<SceneFileInfo> loadedModelsInfo = SceneManagementMediator.GetConfirmedSceneFiles();
            
            int nodeID = tree.ModelNodes[0].GetInstanceID();
            foreach (var sceneFileInfo in loadedModelsInfo)
            {
                var modelNode = sceneFileInfo.LocalModelData.Roots[0];
                int currentInstanceID = modelNode.GetInstanceID();
                if (nodeID == currentInstanceID)
                {
                   return sceneFileInfo;  
                }
            }
            return null;
        }

        /// <summary>
        /// The realign and space-realignment handlers forward directly to the mediator, the image
        /// tracking handler and the app world manager.
        /// </summary>
        private void Gui_RealignObject(HierarchyTreeElement element)
        {
            _spaceManagerMediator.Gui_RealignObject(element);
        }

        private void Gui_RealignSpaceByQr()
        {
            ImageTrackingHandler.RealignAppOrigin();
        }
        
        private void Gui_RealignSpaceManually()
        {
            AppWorldManager.StartRealignWorldOrigin();
        }

        #endregion

        #region Scrolling
        
        /// <summary>
        /// Every scroll decision above ends here. The GUI controller receives the index of the
        /// first row to show, and 0 means the top.
        /// </summary>
        private void UpdateListElements(int scrollIndex = 0)
        {
            _spaceManagerGuiController.UpdateListElements(scrollIndex);
        }
        
        #endregion
       
    }
}
