/*
 * Unity UI component for a hierarchy panel that wires its buttons, search field, two dropdowns and
 * a scrollable list to a GUI controller and an injected mediator. Initialize must run first,
 * because nearly every click handler forwards to the controller it stores. InitOrUpdateList turns
 * hierarchy elements into list items and inserts the mediator's non-confirmed files under the
 * first space file. It then recomputes the horizontal scroll range and the colliders that the
 * dropdowns ignore. The public Enable, Set and Update methods let the controller push state back
 * into the widgets, and OnDestroy tears down the property panel and the scroll subscription.
 */
using CalriNia.ARES.GlobalGUI.DropDowns;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Services.HierarchyService;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class SpaceManagerGuiElement : CalriNiaGUIElement
    {
        #region Editor Settings

        [SerializeField]
        private FileMenuUIHandler _fileMenuUIHandler;

        [SerializeField]
        private AresScrollableList _hierarchyList;

        [SerializeField]
        private CalriNiaAction _undoButton;

        [SerializeField]
        private CalriNiaAction _redoButton;

        [SerializeField]
        private CalriNiaAction _collapseAllButton;

        [SerializeField]
        private CalriNiaAction _expandAllButton;

        [SerializeField]
        private CalriNiaAction _showAllButton;

        [SerializeField]
        private CalriNiaAction _showSelectedButton;

        [SerializeField]
        private CalriNiaAction _jumpToRootButton;
        
        [SerializeField]
        private CalriNiaAction _unlockAllButton;
        
        [SerializeField]
        private CalriNiaAction _unpinAllButton;
        
        [SerializeField]
        private CalriNiaAction _xRayOffAllButton;
        
        [SerializeField]
        private CalriNiaAction _dropToFloorButton;

        [SerializeField]
        private PropertyPanelGuiElement _propertyPanel;

        [SerializeField]
        private CalriNiaAction _propertyPanelToggle;
        
        [SerializeField]
        private CalriNiaAction _mergeIntoSpaceButton;

        [SerializeField]
        private CalriNiaAction _mergeOutOffSpaceButton;

        [SerializeField]
        private CalriNiaAction _moveUpButton;

        [SerializeField]
        private CalriNiaAction _moveDownButton;

        /// <summary>
        /// Entries for the selection-mode dropdown; the index the user picks is forwarded to the
        /// controller through SetSelectionIndex.
        /// </summary>
        public List<DropDownItemContainer> SelectionDropDownContainers = new();

        public List<DropDownItemContainer> FilterDropDownContainers = new();

        /// <summary>
        /// Each browse button must have a CalriNiaAction on itself or a child, which
        /// SetButtonActions looks up; EnableBrowseTabButtons shows or hides both buttons together.
        /// </summary>
        public GameObject BrowseButtonPrevious;
        public GameObject BrowseButtonNext;

        public RectTransform TabContant;

        [SerializeField]
        private TMP_InputField _searchbarInputField;

        [SerializeField]
        private CanvasRegularDropDown _selectionModeDropDown;

        [SerializeField]
        private CanvasRegularDropDown _filterModeDropDown;

        #endregion

        /// <summary>
        /// Injected by Zenject; supplies the non-confirmed files, the root tree, and the list, lock
        /// and drop-to-floor handlers that several buttons call directly.
        /// </summary>
        [Inject]
        private SpaceManagerMediator _spaceManagerMediator;

        /// <summary>
        /// Assigned only in Initialize, so controller-bound handlers throw a NullReferenceException
        /// if they fire before it.
        /// </summary>
        private SpaceManagerGuiController _spaceManagerGuiController;

        public AresScrollableList HierarchyList => _hierarchyList;

        /// <summary>
        /// Equals the item count last passed by InitOrUpdateList, which includes any inserted
        /// non-confirmed files.
        /// </summary>
        public int TargetListItemCount => _hierarchyList.TargetItemCount;

        public void Initialize(HierarchyElementsActionsContainer listActions, SpaceManagerGuiController guiController)
        {
            // The controller is stored before any handlers are wired below, since those handlers
            // forward to it.
            _spaceManagerGuiController = guiController;

            _fileMenuUIHandler.Initialize();
            SetButtonActions();

            _hierarchyList.ListItemActionContainer = listActions;
            // Removed again in OnDestroy so the list holds no reference to a destroyed component.
            _hierarchyList.VerticalScrolled += HierarchyList_VerticalScrolled;

            // Both dropdowns start at index 0; later index changes reach the controller through
            // SetSelectionIndex and SetFilterIndex.
            _selectionModeDropDown.InitializeDropDownItems(SelectionDropDownContainers, SetSelectionIndex, 0);
            _filterModeDropDown.InitializeDropDownItems(FilterDropDownContainers, SetFilterIndex, 0);
        }

        private void SetButtonActions()
        {
            _undoButton.SetAction(OnUndoButtonClicked);
            _redoButton.SetAction(OnRedoButtonClicked);

            var previousButtonAction = BrowseButtonPrevious.GetComponentInChildren<CalriNiaAction>();
            var nextButtonAction = BrowseButtonNext.GetComponentInChildren<CalriNiaAction>();

            // The sign gives the direction passed to Gui_ScrollTabs: -1 for previous, 1 for next.
            previousButtonAction.SetAction(() => OnScrollTabClicked(-1));
            nextButtonAction.SetAction(() => OnScrollTabClicked(1));

            _searchbarInputField.onValueChanged.AddListener(OnSearchbarInputFieldChanged);

            _collapseAllButton.SetAction(OnCollapseAllClicked);
            _expandAllButton.SetAction(OnExpandAllClicked);
            _showAllButton.SetAction(OnShowAllClicked);
            _showSelectedButton.SetAction(OnShowSelectedClicked);
            _jumpToRootButton.SetAction(OnJumpToRootClicked);
            _dropToFloorButton.SetAction(OnDropToFloorClicked);
            _unlockAllButton.SetAction(OnUnlockAllClicked);
            _unpinAllButton.SetAction(OnUnPinAllClicked);
            _xRayOffAllButton.SetAction(OnXRayOffAllClicked);
            _mergeIntoSpaceButton.SetAction(OnMergeIntoClicked);
            _mergeOutOffSpaceButton.SetAction(OnMergeOutOffSpaceClicked);
            _moveUpButton.SetAction(OnMoveUpClicked);
            _moveDownButton.SetAction(OnMoveDownClicked);

            // Toggling on opens the property panel and toggling off closes it.
            _propertyPanelToggle.AddToggleListener(OpenPropertyPanel, ClosePropertyPanel);

            // When the panel is closed through its own DetachablePanel button, the toggle is reset
            // to off so it matches the panel.
            _propertyPanel.GetComponent<DetachablePanel>().CloseButtonClicked += PropertyDetachablePanel_CloseButtonClicked;
        }

        private void PropertyDetachablePanel_CloseButtonClicked()
        {
            _propertyPanelToggle.SetToggledState(false);
        }

        private void OpenPropertyPanel()
        {
            _propertyPanel.Open();
        }

        private void ClosePropertyPanel()
        {
            _propertyPanel.Close();
        }

        /// <summary>
        /// Example: 5 elements with the first SpaceFile at index 1, expanded, and 2 non-confirmed
        /// files give 7 items, with the new files at indices 2 and 3; startIndex is passed through
        /// to the list unchanged.
        /// </summary>
        public void InitOrUpdateList(List<HierarchyTreeElement> elements, int startIndex)
        {
            var listItems = GetListItems(elements);
            // A null item list is counted as 0 target items.
            var targetItemCount = listItems?.Count ?? 0;

            _hierarchyList.UpdateListItems(listItems, startIndex, targetItemCount);

            UpdateMaxHorizontalScrollValue();
            UpdateDropdownColliders();
        }

        private List<object> GetListItems(List<HierarchyTreeElement> elements)
        {
            // An empty element list returns an empty list, so non-confirmed files are shown only
            // when at least one element exists.
            if (elements.Count == 0)
            {
                return new List<object>();
            }
            var listItems = elements?.ConvertAll(element => (object)element);
            // Only the first SpaceFile element hosts the new files; if none exists, firstElement
            // is null, IndexOf gives -1 and the insertion below is skipped.
            var firstElement = elements.FirstOrDefault(i => i.HierarchyTreeElementType == HierarchyTreeElementType.SpaceFile);
            var firstElementIndex = elements.IndexOf(firstElement);
            var newFiles = _spaceManagerMediator.NonConfirmedFiles;
            // Files are inserted only when some exist and the host space file is expanded, so
            // collapsing it hides them the same way as its children.
            if (newFiles is { Count: > 0 } && firstElement != null && !firstElement.IsCollapsed)
            {
                var newFilesConverted = newFiles.ConvertAll(i => (object)i);
                listItems?.InsertRange(firstElementIndex + 1, newFilesConverted);
            }

            return listItems;
        }

        public void UpdateListItems()
        {
            _hierarchyList.ManuallyUpdateItems();
        }

        private void SetSelectionIndex(int value)
        {
            _spaceManagerGuiController.Gui_SelectionModeChanged(value);
        }

        public void UpdateSelectionIndex(int value)
        {
            _selectionModeDropDown.UpdateTitleContent(value);
        }

        private void SetFilterIndex(int value)
        {
            _spaceManagerGuiController.Gui_FilterModeChanged(value);
        }

        public void UpdateFilterModeIndex(int index)
        {
            _filterModeDropDown.UpdateTitleContent(index);
        }

        private void HierarchyList_VerticalScrolled(object sender, VerticalScrollUpdateIDEventArgs args)
        {
            UpdateMaxHorizontalScrollValue();
        }

        private void UpdateMaxHorizontalScrollValue()
        {
            // Only non-empty items holding a HierarchyTreeElement count, so inserted non-confirmed
            // file items are ignored. With none, the method returns and the previous maximum is
            // kept.
            var listItems = _hierarchyList.ListItems.Where(item => !item.IsEmpty && item.Value is HierarchyTreeElement).ToList();
            if (listItems.Count == 0) return;

            var maxDepthInList = listItems.Select(item => (HierarchyTreeElement)item.Value).ToList().Select(element => element.DepthInHierarchy).Max();
            // The range grows by 2 per depth level; the deepest visible element at depth 4 gives
            // 8.
            _hierarchyList.MaxHorizontalScrollValue = maxDepthInList * 2f;
        }

        private void UpdateDropdownColliders()
        {
            // Inactive children are included, so colliders of currently hidden list items are
            // ignored as well; the same list is given to both dropdowns.
            var ignoreColliders = _hierarchyList.GetComponentsInChildren<Collider>(includeInactive: true).ToList();
            // Unity's bool conversion skips a dropdown that is unassigned or destroyed.
            if (_selectionModeDropDown)
            {
                _selectionModeDropDown.IgnoreCollidersDuringDropDown = ignoreColliders;
            }

            if (_filterModeDropDown)
            {
                _filterModeDropDown.IgnoreCollidersDuringDropDown = ignoreColliders;
            }
        }


        public void ClearSearchbarInputfield()
        {
            _searchbarInputField.text = "";
            // The controller is notified explicitly with the empty text after the field is
            // cleared.
            OnSearchbarInputFieldChanged("");
        }

        public void UpdateSearchbarInputField(string text)
        {
            // Only the displayed text is set; unlike ClearSearchbarInputfield, this method does
            // not call the controller itself.
            _searchbarInputField.text = text;
        }

        private void OnSearchbarInputFieldChanged(string text)
        {
            _spaceManagerGuiController.Gui_SearchbarTextChanged(text);
        }

        private void OnMergeIntoClicked()
        {
            _spaceManagerGuiController.MergeIntoSpace();
        }
        
        private void OnMergeOutOffSpaceClicked()
        {
            // Collects the distinct trees of nodes that are selected or have a selected ancestor,
            // then drops the root tree so only nested trees are merged out. The list passed on may
            // be empty.
            var currentTree = _spaceManagerMediator.SpaceRootTree;
            var trees = currentTree.HierarchyNodes
                .Where(i => i.IsSelected || i.IsAncestorSelected)
                .Select(i => i.HierarchyTree)
                .Distinct()
                .ToList();
            if (trees.Count > 0)
            {
                trees.Remove(currentTree);
            }
            _spaceManagerGuiController.MergeOutOffSpace(trees);
        }

        public void EnableMergeIntoButton(bool isEnable)
        {
            _mergeIntoSpaceButton.SetEnable(isEnable);
        }
        
        public void EnableMergeOutButton(bool isEnable)
        {
            _mergeOutOffSpaceButton.SetEnable(isEnable);
        }

        private void OnMoveUpClicked()
        {
            _spaceManagerGuiController.Gui_MoveUp();
        }

        private void OnMoveDownClicked()
        {
            _spaceManagerGuiController.Gui_MoveDown();
        }

        public void EnableMoveUpButton(bool isEnable)
        {
            _moveUpButton.SetEnable(isEnable);
        }

        public void EnableMoveDownButton(bool isEnable)
        {
            _moveDownButton.SetEnable(isEnable);
        }

        private void OnUndoButtonClicked()
        {
            _spaceManagerGuiController.Gui_Undo();
        }

        private void OnRedoButtonClicked()
        {
            _spaceManagerGuiController.Gui_Redo();
        }

        private void OnCollapseAllClicked()
        {
            // true collapses every element; OnExpandAllClicked passes false.
            _spaceManagerMediator.ListActionsHandler.Gui_ChangeAllCollapseState(true);
        }

        private void OnExpandAllClicked()
        {
            _spaceManagerMediator.ListActionsHandler.Gui_ChangeAllCollapseState(false);
        }
        
        private void OnShowAllClicked()
        {
            _spaceManagerMediator.ListActionsHandler.Gui_ActivateAll();
        }

        private void OnShowSelectedClicked()
        {
            _spaceManagerMediator.ListActionsHandler.Gui_ShowSelected();
        }

        private void OnScrollTabClicked(int value)
        {
            _spaceManagerGuiController.Gui_ScrollTabs(value);
        }

        /// <summary>
        /// Public entry point that runs the same action as the show-all button.
        /// </summary>
        public void ActivateAll()
        {
            _spaceManagerMediator.ListActionsHandler.Gui_ActivateAll();
        }

        private void OnJumpToRootClicked()
        {
            // Rebuilds the list starting at index 0, the top of the hierarchy.
            _spaceManagerGuiController.UpdateListElements(0);
        }

        private void OnUnlockAllClicked()
        {
            _spaceManagerMediator.LockElementManager.Gui_UnlockedAll();
            // The property panel is refreshed so it reflects the bulk unlock.
            _propertyPanel.UpdateGui();
        }

        private void OnUnPinAllClicked()
        {
            // The loop iterates over a copy, so it is unaffected if setting Value changes
            // AllPinnedElements.
            var pinnedElements = new List<HierarchyTreeElement>(ElementPinProperty.AllPinnedElements);
            foreach (var element in pinnedElements)
            {
                element.GetProperty<ElementPinProperty>().Value = false;
            }
            // Refreshed after all pins are cleared so the panel shows the new state once.
            _propertyPanel.UpdateGui();
        }

        private void OnXRayOffAllClicked()
        {
            _propertyPanel.VisualizationPanel.Gui_XRayOffAll();
            // Refreshed after the visualization panel turns X-ray off for all elements.
            _propertyPanel.UpdateGui();
        }

        private void OnDropToFloorClicked()
        {
            _spaceManagerMediator.DropToFloorManager.Gui_DropToFloor();
        }

        public void EnableBrowseTabButtons(bool value)
        {
            BrowseButtonNext.SetActive(value);
            BrowseButtonPrevious.SetActive(value);
        }

        /// <summary>
        /// Called by the controller to reflect whether an undo step is available; SetRedoEnabled
        /// does the same for redo.
        /// </summary>
        public void SetUndoEnabled(bool isEnable)
        {
            _undoButton.SetEnable(isEnable);
        }

        public void SetRedoEnabled(bool isEnable)
        {
            _redoButton.SetEnable(isEnable);
        }

        public override void OnDestroy()
        {
            // The property panel's GameObject is destroyed along with this component because it
            // may live outside this object's hierarchy.
            var propertyPanelObject = _propertyPanel.gameObject;
            if (propertyPanelObject != null)
            {
                Destroy(propertyPanelObject);
            }

            _hierarchyList.VerticalScrolled -= HierarchyList_VerticalScrolled;
        }
    }
}
