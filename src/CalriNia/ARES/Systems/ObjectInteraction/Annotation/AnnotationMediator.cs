/*
 * Connects the annotation panel to the annotation manager, the content-creator input manager and
 * the hierarchy service. Initialize subscribes to annotation updates, QR realignment and the
 * optional server tab, and OnDestroy removes those handlers. Opening the GUI raises
 * AnnotationPanelOpened, switches annotation mode on or off and fills the scrollable list. In
 * annotation mode a cursor is spawned and input is routed so that a point is added only when the
 * pressing hand matches the cursor's hand. Each manager update adds or removes the annotation's
 * hierarchy node and its selection handlers, then refreshes the list.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.ContentCreation;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using Sirenix.Utilities;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.InputService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationMediator : BasePanelMediator
    {
        /// <summary>
        /// Raised with true from OpenGUI and false from CloseGUI, always passing this mediator as
        /// the second argument.
        /// </summary>
        public System.Action<bool, BasePanelMediator> AnnotationPanelOpened;
        
        [SerializeField] private AnnotationPanel _guiPrefab;

        [SerializeField]
        private MeasurementCursorObject _annotationCursorObject;
        [SerializeField]
        private ContentCreatorInputManager _contentCreatorInputManager;
        [SerializeField] private ImageTrackingHandler _imageTrackingHandler;
        [SerializeField] private SelectionPanelMediator _selectionPanelMediator;
        [SerializeField] private ManipulationPanelMediator _manipulationPanelMediator;
        /// <summary>
        /// Read by OpenGUI to decide whether annotation mode starts on. The server-tab handler does
        /// nothing while it is false.
        /// </summary>
        [HideInInspector] public bool IsAnnotationActive = true;


        private IHierarchyService _hierarchyService;
        private List<BaseDrawObject> AllAnnotationObjects => _annotationManager.AllAnnotationObjects; 


        public AnnotationPanel GUIPrefab => _guiPrefab;
        public ManipulationPanelMediator ManipulationPanelMediator => _manipulationPanelMediator;
        public SelectionPanelMediator SelectionPanelMediator => _selectionPanelMediator;

        public AnnotationObjectsContainer AnnotationObjectsContainer;

        /// <summary>
        /// Null until annotation mode is first activated. It is destroyed on deactivation, and
        /// Unity's null check then treats it as null, so the next activation spawns a fresh cursor.
        /// </summary>
        private MeasurementCursorObject _currentCursor;
        [HideInInspector] public AnnotationPanel AnnotationPanel;
        [Inject] private AnnotationManager _annotationManager;
        [Inject] private AnnotationToolSettingsViewModel _annotationToolSettingsViewModel;
        public AnnotationToolSettingsViewModel AnnotationToolSettingsViewModel => _annotationToolSettingsViewModel;

        private AnnotationViewModel _annotationViewModel;
        public AnnotationViewModel AnnotationViewModel => _annotationViewModel;

        [Inject] private ServerTabAnnotationMediator _serverTabAnnotationMediator;

        public override void Initialize()
        {
            base.Initialize();

            _annotationManager.Initialize();
            // Must be subscribed after the manager is initialized. OnDestroy removes the same
            // handler.
            _annotationManager.AnnotationUpdated += AnnotationManager_AnnotationUpdated;
            _imageTrackingHandler.RealignByQrStarted += ImageTrackingHandler_RealignByQrStarted;

            _hierarchyService = CalnoDex.GetService<IHierarchyService>();
            _annotationViewModel = GetComponent<AnnotationViewModel>();

            // The server-tab mediator is optional: it is subscribed only when injected, and
            // OnDestroy applies the same check.
            if (_serverTabAnnotationMediator != null) _serverTabAnnotationMediator.ServerUiAnnotationEnabled += ServerTabAnnotationMediator_ServerUiAnnotationEnabled;
        }
        protected override void OnDestroy()
        {
            _annotationManager.AnnotationUpdated -= AnnotationManager_AnnotationUpdated;
            _imageTrackingHandler.RealignByQrStarted -= ImageTrackingHandler_RealignByQrStarted;
            if (_serverTabAnnotationMediator != null) _serverTabAnnotationMediator.ServerUiAnnotationEnabled -= ServerTabAnnotationMediator_ServerUiAnnotationEnabled;
        }

        private void ServerTabAnnotationMediator_ServerUiAnnotationEnabled()
        {
            if (!IsAnnotationActive) return;

            // Turns mode off directly and then brings the settings flag into line through its
            // WithoutNotifying setter, rather than going through the notifying property.
            ActivateOrDeactivateAnnotationMode(false);
            _annotationToolSettingsViewModel.IsAnnotationActiveWithoutNotifying = false;
        }

        private void ImageTrackingHandler_RealignByQrStarted()
        {
            // Unity's overloaded check: nothing is changed while no annotation panel exists.
            if (!AnnotationPanel) return;

            _annotationToolSettingsViewModel.IsAnnotationActive = false;
        }
        
        public override void OpenGUI()
        {
            // The event is raised before the base panel opens, so listeners learn of the opening
            // first.
            OnAnnotationPanelOpened(true);
            
            base.OpenGUI();

            // Mode is restored from IsAnnotationActive on each opening, so a panel closed while
            // active reopens active.
            ActivateOrDeactivateAnnotationMode(IsAnnotationActive);
            InitializeScrollableList();
            UpdateScrollList();
            _annotationManager.InitializeNotationDropdownAsync(AnnotationPanel);
            AnnotationPanel.Initialize();
        }

        private void OnAnnotationPanelOpened(bool open)
        {
            AnnotationPanelOpened?.Invoke(open, this);
        }

        private void InitializeScrollableList()
        {
            if (AnnotationPanel == null)
            {
                Debug.LogError("Could not find the annotation panel prefab");
                return;
            }

            AresScrollableList? scrollableList = AnnotationPanel.ScrollableList;

            // List deletions are routed to the manager, not applied to the list itself. The list
            // is rebuilt from the manager's objects when UpdateScrollList runs.
            scrollableList.ListItemActionContainer = new AnnotationListItemActionContainer()
            {
                DeletedListItem = ScrollableList_DeletedListItem
            };

            // Starts the list empty with its target item count; UpdateScrollList fills it right
            // after in OpenGUI.
            scrollableList.UpdateListItems(new List<object>(), 0, scrollableList.TargetItemCount);
        }

        private void ScrollableList_DeletedListItem(AnnotationListItem listItem)
        {
            // The cast relies on list values being the BaseDrawObject instances supplied by
            // UpdateScrollList.
            var annotationToDelete = (BaseDrawObject)listItem.Value;

            _annotationManager.DeleteAnnotationObjectAsync(annotationToDelete);
        }

        private void ActivateInputActions()
        {
            _contentCreatorInputManager.IsActive = true;
            // Far interactions are turned off only for the annotation hand; DeactivateInputActions
            // turns them back on for both hands.
            _contentCreatorInputManager.TurnOffFarInteractions(_annotationManager.CurrentAnnotationHandType);

            SubscribeToInputActions();
        }

        private void DeactivateInputActions()
        {
            _contentCreatorInputManager.IsActive = false;
            _contentCreatorInputManager.TurnOnFarInteractions(Handedness.Both);

            UnSubscribeInputActions();
        }

        private void SubscribeToInputActions()
        {
            _contentCreatorInputManager.NewContentPointAdded += InputManager_NewAnnotationPointAdded;
        }

        private void UnSubscribeInputActions()
        {
            _contentCreatorInputManager.NewContentPointAdded -= InputManager_NewAnnotationPointAdded;
        }

        public void SetAnnotationHandType(Handedness handType)
        {
            _annotationManager.CurrentAnnotationHandType = handType;
            // Input settings change only while a panel exists and input is active; otherwise the
            // new hand is only stored and is used at the next activation.
            if (AnnotationPanel != null && _contentCreatorInputManager.IsActive)
            {
                // Far interactions are first turned back on for both hands so the previously
                // chosen hand is restored, then turned off for the new one.
                _contentCreatorInputManager.TurnOnFarInteractions(Handedness.Both);
                _contentCreatorInputManager.TurnOffFarInteractions(handType);
                _currentCursor.SetHandedness(handType);
            }
        }
        
        private void InputManager_NewAnnotationPointAdded(object sender, InputActionEventArgs args)
        {
            // Only the input source's first pointer is examined.
            IMixedRealityPointer pointer = args.BaseInputEventData.InputSource.Pointers[0];
            bool tryAddPoint = false;
            // The flag starts false and is set only on a hand match.
            EnablePointAddingForHands(pointer, ref tryAddPoint);
            
            if (tryAddPoint)
            {
                _annotationManager.TryToAddPoint();
            }
        }

        private void EnablePointAddingForHands(IMixedRealityPointer firstPointer , ref bool tryAddPoint)
        {
            if (_currentCursor == null || firstPointer == null) return;
            // Example: cursor target HandLeft with a left controller sets the flag. A right
            // controller with that cursor leaves it false and no point is added.
            if (_currentCursor.CursorTarget == MeasurementCursorTarget.HandLeft
                && firstPointer.Controller.ControllerHandedness == Handedness.Left) tryAddPoint = true;
            
            if (_currentCursor.CursorTarget == MeasurementCursorTarget.HandRight
                && firstPointer.Controller.ControllerHandedness == Handedness.Right) tryAddPoint = true;
        }
        
        private void AnnotationManager_AnnotationUpdated(AnnotationUpdateArgs args)
        {
            // The tree update is not awaited, so the scroll list is refreshed immediately while
            // the hierarchy node may still be pending.
            UpdateSpaceRootTreeAsync(args);
            UpdateScrollList(args);
        }

        private async Task UpdateSpaceRootTreeAsync(AnnotationUpdateArgs args)
        {
            GameObject annotationRoot = CalnoDex.AppWorldService.AnnotationRoot;
            string? annotationName = args.UpdatedAnnotationName;
            
            // Updates without a name, or without an annotation root in the app world, are ignored.
            if (annotationRoot == null || annotationName.IsNullOrWhitespace()) return;

            switch (args.Mode)
            {
                case AnnotationUpdateMode.Added:
                    // Takes the first annotation whose GameObject name matches; it returns early
                    // if none matches.
                    var affectedAnnotation = _annotationManager.AllAnnotationObjects.FirstOrDefault(i => i.name == annotationName);
                    if (affectedAnnotation == null) return;
                    // Awaited so the tree node exists before RegisterSelection looks it up by
                    // transform.
                    await _hierarchyService.AddTreeElement(affectedAnnotation.transform, annotationRoot.transform, HierarchyTreeElementType.Annotation);
                    RegisterSelection(affectedAnnotation);
                    break;
                case AnnotationUpdateMode.Deleted:
                    // Deregistration runs before the tree element is deleted because it finds the
                    // node by name.
                    DeregisterSelection(annotationName);
                    _hierarchyService.DeleteTreeElement(annotationName, annotationRoot.transform);
                    break;
            }
        }

        private void RegisterSelection(BaseDrawObject annotation)
        {
            HierarchyTreeElement? treeElement = _hierarchyService.SpaceRootTree.GetHierarchyNode(annotation.transform);
            if (treeElement == null)
            {
                Debug.LogError($"Could not find hierarchy tree element for {annotation.name}");
                return;
            }

            ElementSelectedProperty elementSelectedProperty = treeElement.GetProperty<ElementSelectedProperty>();
            // Both the element's own and its ancestor's selection properties feed the same
            // handler, so selecting a parent also highlights the annotation.
            treeElement.GetProperty<AncestorSelectedProperty>().OnPropertyChanged += OnSelectionChanged;
            elementSelectedProperty.OnPropertyChanged += OnSelectionChanged;
        }

        private void OnSelectionChanged(object sender, PropertyEventArgs args)
        {
            HierarchyTreeElement? element = args.Result.Reference;

            // An annotation counts as selected when it, or any of its ancestors, is in the
            // respective static selection set.
            bool Condition() => ElementSelectedProperty.AllSelectedElements.Contains(element) || AncestorSelectedProperty.AllSelectedElements.Contains(element);


            // Matches the hierarchy node to an annotation by comparing GameObject instance IDs.
            var annotation = AllAnnotationObjects.FirstOrDefault(i => i.gameObject.GetInstanceID() == element.ModelNode.gameObject.GetInstanceID());
            if (annotation == null)
            {
                Debug.LogError($"Could not find annotation for the hierarchy tree element: {element.ModelNode.name}");
                return;
            }
            annotation.EnableSelection(Condition());
        }

        private void DeregisterSelection(string annotationName)
        {
            // Repeats the caller's name check because this method is reachable on its own.
            if (annotationName.IsNullOrWhitespace()) return;

            var element = _hierarchyService.SpaceRootTree.GetHierarchyNodeByName(annotationName);
            if (element == null)
            {
                Debug.LogError($"Could not find hierarchy tree element for {annotationName}");
                return;
            }

            // Removes the same two handlers that RegisterSelection added.
            ElementSelectedProperty elementSelectedProperty = element.GetProperty<ElementSelectedProperty>();
            AncestorSelectedProperty ancestorSelectedProperty = element.GetProperty<AncestorSelectedProperty>();

            elementSelectedProperty.OnPropertyChanged -= OnSelectionChanged;
            ancestorSelectedProperty.OnPropertyChanged -= OnSelectionChanged;
        }

        public void UpdateScrollList(AnnotationUpdateArgs? args = null)
        {
            if (AnnotationPanel == null) return;

            // The list is always rebuilt from the manager's full collection, whatever the update
            // was.
            List<BaseDrawObject> currentAnnotation= _annotationManager.AllAnnotationObjects;
            List<object> scrollItems = currentAnnotation.ConvertAll(i=>(object)i);

            int newNumberOfElements = currentAnnotation.Count;
            
            var scrollableList = AnnotationPanel.ScrollableList;

            // Captured before the update so the old position can be used after rebuilding.
            int currentID = scrollableList.CurrentID;
            scrollableList.UpdateListItems(scrollItems, 0, newNumberOfElements);
            if (args == null) return;
            if (args.Mode is AnnotationUpdateMode.Deleted)
            {
                // Example: currentID 5 scrolls to 4 after a deletion, and currentID 0 stays at 0.
                int idScrollToDeleted = currentID != 0 ? currentID - 1 : 0;
                scrollableList.ScrollVerticalValueAbsolute(idScrollToDeleted);
            }
        }


        public override void CloseGUI()
        {
            // The closing event fires before the base panel closes, mirroring OpenGUI.
            OnAnnotationPanelOpened(false);
            base.CloseGUI();
            
            // Closing always leaves annotation mode off: input is released and the cursor is
            // destroyed.
            ActivateOrDeactivateAnnotationMode(false);
        }

        /// <summary>
        /// Raised each time annotation mode is switched on, before input is activated.
        /// </summary>
        public event Action ToolsUiAnnotationEnabled;
        private void OnToolsUiAnnotationEnabled()
        {
            ToolsUiAnnotationEnabled?.Invoke();
        }

        public void ActivateOrDeactivateAnnotationMode(bool isActive)
        {
            if (isActive)
            {
                OnToolsUiAnnotationEnabled();
                ActivateInputActions();
                
                // An existing cursor is reused; only the first activation, or one after a destroy,
                // instantiates it under this mediator.
                if (_currentCursor == null)
                {
                    _currentCursor = Instantiate(_annotationCursorObject, transform);
                    _currentCursor.Init(_annotationManager.CurrentAnnotationHandType);
                    // Hands the manager the cursor's transform to use when adding points.
                    _annotationManager.CursorTransform = _currentCursor.transform; 
                }
            }
            else
            {
                // Input is released even when no cursor exists.
                DeactivateInputActions();
                
                if (_currentCursor != null)
                {
                    Destroy(_currentCursor.gameObject);
                }
            }
        }
    }
}
