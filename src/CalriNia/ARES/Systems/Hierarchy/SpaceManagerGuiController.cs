/*
 * Drives the space manager panel: a row of tabs, one per hierarchy tree model taken from the
 * injected SpaceManagerMediator, above a list that shows the visible elements of the model whose
 * tab is current. InitializeGUI instantiates the panel, subscribes to undo/redo and
 * scroll-to-selection events, and builds the tabs. OnTabClicked is the central refresh that every
 * tab change, merge and GUI update passes through to re-sync highlight, search text, selection
 * mode, filter mode, list and buttons. The tab-to-model map and the current model are the shared
 * state; DestroyGui clears the map so that the next InitializeGUI rebuilds every tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Licensing;
using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.ARES.GlobalGUI.HeaderTabs;

using UtilityBox;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;


using TMPro;
using UnityEngine;
using UnityEngine.UI;


using Zenject;


namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// Panel controller. Field-injected members are filled by Zenject after construction, so they
    /// cannot be used in the constructor.
    /// </summary>
    public class SpaceManagerGuiController : ARESDetachableMenuGUIController, ISpaceManagerGuiController
    {
        #region Fields

        /// <summary>
        /// Supplies the panel prefab and the tab prefab; it is set once in the constructor.
        /// </summary>
        private SpaceManagerGuiProfile _guiProfile;

        /// <summary>
        /// The source of the tree models, the space root tree, the undo/redo actions and the active
        /// space name that the methods here read.
        /// </summary>
        [Inject]
        private SpaceManagerMediator _spaceManagerMediator;

        [Inject]
        private DiContainer _diContainer;

        /// <summary>
        /// Null while the panel is closed. UpdateGui, UpdateListElements, SpawnTab and the history
        /// handler check it and return early on null.
        /// </summary>
        private SpaceManagerGuiElement _spaceManagerGuiElement;

        private SpaceManagerListActionsHandler _listActionsHandler;



        //Index to scroll tab bar
        private int _initialIndex, _lastIndex;
        /// <summary>
        /// The largest number of tabs shown at once. InitScrollTabButtons computes the start of the
        /// visible window as last minus 4, which is this value minus one.
        /// </summary>
        private const int MAX_TAB_OBJECTS = 5;

        /// <summary>
        /// The model whose elements fill the list. It may be null when the mediator has no models,
        /// and most Update methods fall back to empty or zero values in that case.
        /// </summary>
        private TreeElementsModel _currentTreeModel;

        public SpaceManagerMediator SpaceManagerMediator => _spaceManagerMediator;
        public SpaceManagerGuiElement SpaceManagerGuiElement => _spaceManagerGuiElement;

        private VisionLibLicenseProvider _visionLibLicenseProvider => _spaceManagerMediator.VisionLibLicenseProvider;
        private LicensingService _licensingManagement => _spaceManagerMediator.LicensingManagement;

        /// <summary>
        /// Both properties dereference the current model, so they throw while it is null; the
        /// callers below check for null before reading them.
        /// </summary>
        public SelectionModeType CurrentSelectionMode => _currentTreeModel.SelectionMode;
        public HierarchyFilterModeType CurrentFilterMode => _currentTreeModel.FilterMode;

        /// <summary>
        /// Tab order for hiding and scrolling is taken from the tabs' sibling order, not from this
        /// map's key enumeration.
        /// </summary>
        private Dictionary<GameObject, TreeElementsModel> _tabToTreeModelMap =
            new Dictionary<GameObject, TreeElementsModel>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Only the profile is stored here. The mediator and the DI container arrive later through
        /// field injection.
        /// </summary>
        public SpaceManagerGuiController(SpaceManagerGuiProfile guiProfile, CalriNiaGUIActions guiActions) : base(guiActions)
        {
            _guiProfile = guiProfile;
        }

        #endregion Constructors

        #region Methods

        //Init GUI
        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // The prefab is instantiated and events are registered only on the first open after a
            // destroy. DestroyGui nulls the element and deregisters, so handlers stay attached
            // once per open panel.
            if (_spaceManagerGuiElement == null)
            {
                _spaceManagerGuiElement =
                    GameObject.Instantiate(_guiProfile.SpaceManagerPrefab, AppUiTransform);

                RegisterEvents();
            }

            // Initialize runs on every call, including when the element already exists, so it is
            // re-bound to the mediator's current list action container each time.
            var elementContainer = _spaceManagerMediator.ListActionsHandler.ListActionContainer;
            _spaceManagerGuiElement.Initialize(elementContainer, this);


            // Instantiates a tab for every model that has none yet. The map is emptied only by Reset in
            // DestroyGui.
            SpawnTab();

            // Runs after SpawnTab, so the buttons start disabled until the history state requested
            // here arrives through the subscribed handler.
            InitializeUndoRedo();
            return base.InitializeGUI(_spaceManagerGuiElement.gameObject);
        }

        private void InitializeUndoRedo()
        {
            _spaceManagerGuiElement.SetUndoEnabled(false);
            _spaceManagerGuiElement.SetRedoEnabled(false);
            // Asks the history service for its state instead of reading it. The answer is applied
            // by UndoRedoMediator_HistoryServiceUpdated.
            _spaceManagerMediator.UndoRedoMediator.Actions.GetHistoryServiceState.Invoke();
        }

        private void RegisterEvents()
        {
            _spaceManagerMediator.UndoRedoMediator.HistoryServiceUpdateEvent += UndoRedoMediator_HistoryServiceUpdated;
            // Unsubscribed in DeregisterEvents with the same handlers, so adding a subscription
            // here needs a matching removal there.
            _spaceManagerMediator.SelectionPanelMediator.ScrollToNewSelectedElement += SelectionPanelMediator_ScrollToNewSelectedElement;
        }
        private void DeregisterEvents()
        {
            _spaceManagerMediator.UndoRedoMediator.HistoryServiceUpdateEvent -= UndoRedoMediator_HistoryServiceUpdated;
            _spaceManagerMediator.SelectionPanelMediator.ScrollToNewSelectedElement -= SelectionPanelMediator_ScrollToNewSelectedElement;
        }

        /// <summary>
        /// Switches to the tab that owns the element, expands its ancestors and scrolls so the
        /// element is visible.
        /// </summary>
        private void SelectionPanelMediator_ScrollToNewSelectedElement(HierarchyTreeElement element)
        {
            var tree = element.HierarchyTree;
            // An element whose tree has no model of its own falls back to the main model's tab.
            TreeElementsModel model = _treeModels.FirstOrDefault(i => i.Tree == tree);
            if (model == null)
            {
                model = _treeModels.FirstOrDefault(i => i.Tree.HierarchyTreeType == HierarchyTreeType.MainModel);
            }

            OnTabClicked(model);

            // The tab is switched even when the element is not found in the model; only the expand
            // and scroll steps are skipped.
            if (!model.AllElementsIncludingCollapsedElements.Contains(element))
                return;

            // Expanding every ancestor makes the element part of the visible list. UpdateElements
            // then rebuilds that list before the element's index is looked up.
            element.AllParents.ForEach(i => i.IsCollapsed = false);
            model.UpdateElements();
            int index = model.AllVisibleHierarchyElements.IndexOf(element);
            int maxTarget = _spaceManagerGuiElement.TargetListItemCount;
            // Scrolls just far enough for the element to be the last visible row. With index 12
            // and 10 rows, scrollIndex is 13 − 10 = 3, showing rows 3 to 12; with index 4 it stays
            // 0.
            int scrollIndex = (index + 1) > maxTarget ? (index + 1) - maxTarget : 0;
            UpdateListElements(scrollIndex);

        }

        private void UndoRedoMediator_HistoryServiceUpdated(bool canUndo, bool canRedo)
        {
            // History events can arrive after the panel is closed, because the element is nulled
            // in DestroyGui.
            if (_spaceManagerGuiElement == null)
            {
                return;
            }
            _spaceManagerGuiElement.SetUndoEnabled(canUndo);
            _spaceManagerGuiElement.SetRedoEnabled(canRedo);
        }

        /// <summary>
        /// Collapses the node named "Space Tools" in the space root tree. SpawnTab calls it each
        /// time tabs are built.
        /// </summary>
        private void CollapseSpaceToolsRoot()
        {
            var root = _spaceManagerMediator.SpaceRootTree;
            if (_spaceManagerMediator.SpaceRootTree == null)
                return;
            root.GetHierarchyNodeByName("Space Tools").IsCollapsed = true;
        }

        /// <summary>
        /// Returns null when the panel is already closed. Otherwise it detaches handlers, empties
        /// the tab map and clears the element reference before the base class destroys the
        /// GameObject.
        /// </summary>
        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_spaceManagerGuiElement != null)
            {
                DeregisterEvents();
                Reset();
                GameObject baseElementTarget = _spaceManagerGuiElement.gameObject;
                _spaceManagerGuiElement = null;
                
                return base.DestroyGui(baseElementTarget, true);
            }

            return null;
        }

        #endregion Methods

        #region GUI

        private IReadOnlyList<TreeElementsModel> _treeModels => _spaceManagerMediator.TreeModels;

        public TreeElementsModel CurrentTreeModel => _currentTreeModel;

        public int CurrentListIndex => _spaceManagerGuiElement.HierarchyList.CurrentID;

        /// <summary>
        /// Hands the current tree to the mediator and then removes its tab. DestroyTab re-validates
        /// the current model against the mediator's updated list.
        /// </summary>
        public void MergeIntoSpace()
        {
            var tree = _currentTreeModel.Tree;
            _spaceManagerMediator.AddModelTree(tree);

            DestroyTab(_currentTreeModel);
        }

        /// <summary>
        /// The mediator removes the trees first, then a tab is created for each tree's model found
        /// in the updated model list.
        /// </summary>
        public void MergeOutOffSpace(List<HierarchyTree> trees)
        {
            _spaceManagerMediator.RemoveModelTree(trees);
            // Read after RemoveModelTree, so this is the last model in the list as it stands after
            // the mediator's change.
            var lastElement = _treeModels.LastOrDefault();

            foreach (var tree in trees)
            {
                var model = _treeModels.FirstOrDefault(i => i.Tree == tree);
                var newObject = GameObject.Instantiate(_guiProfile.TabGameObject, _spaceManagerGuiElement.TabContant);
                _tabToTreeModelMap.Add(newObject, model);
                ConfigureTab(model, newObject);
            }
            InitScrollTabButtons();

            //always jumping to last element
            OnTabClicked(lastElement);
        }

        /// <summary>
        /// Safe to call repeatedly: models that already have a tab are skipped, so only new models
        /// get one.
        /// </summary>
        public void SpawnTab()
        {
            if (_treeModels.Count == 0 || _spaceManagerGuiElement == null)
            {
                return;
            }

            var tabGameObject = _guiProfile.TabGameObject;
            var tabContent = _spaceManagerGuiElement.TabContant;

            foreach (var model in _treeModels)
            {
                if (_tabToTreeModelMap.ContainsValue(model))
                    continue;
                var newGO = GameObject.Instantiate(tabGameObject, tabContent);
                _tabToTreeModelMap.Add(newGO, model);
                ConfigureTab(model, newGO);
            }
            // Recomputes the tab window after new tabs are added, then re-selects the current
            // model. OnTabClicked replaces it with the first model when it is null or no longer
            // listed.
            InitScrollTabButtons();
            CollapseSpaceToolsRoot();

            OnTabClicked(_currentTreeModel);
        }

        /// <summary>
        /// Validates the current model before the null check, so it is corrected even while the
        /// panel is closed.
        /// </summary>
        public void DestroyTab(TreeElementsModel treeModel)
        {
            InitCurrentTreeModel(treeModel);

            if (_spaceManagerGuiElement == null)
            {
                return;
            }

            // Looks the tab up by its model. With no matching entry, Key is null.
            GameObject tabToDestroy = _tabToTreeModelMap.FirstOrDefault(i => i.Value == treeModel).Key;
            _tabToTreeModelMap.Remove(tabToDestroy);
            GameObject.Destroy(tabToDestroy);
            InitScrollTabButtons();

            OnTabClicked(_currentTreeModel);
        }
        /// <summary>
        /// Wires the tab button to OnTabClicked with this model captured, then sets the label. The
        /// main model shows the active space name, and other trees show the name of their first
        /// root's model node.
        /// </summary>
        private void ConfigureTab(TreeElementsModel treeModel, GameObject tabObject)
        {
            var hierarchyTree = treeModel.Tree;
            var tabButton = tabObject.GetComponentInChildren<CalriNiaAction>(true);
            var text = tabObject.GetComponentInChildren<TextMeshProUGUI>();

            tabButton.SetAction(() => OnTabClicked(treeModel));

            // Finding the right root node is important at this point
            if (hierarchyTree.HierarchyTreeType == HierarchyTreeType.MainModel)
            {
                text.text = _spaceManagerMediator.GetActiveSpaceName();
            }
            else
            {
                text.text = hierarchyTree.Roots[0].ModelNode.name;
            }
        }

        /// <summary>
        /// Refreshes only the main model's tab label; other tab labels are set once in
        /// ConfigureTab.
        /// </summary>
        public void UpdateSpaceTabName()
        {
            if (_tabToTreeModelMap.Count == 0)
                return;

            _tabToTreeModelMap
                .FirstOrDefault(i => i.Value.Tree.HierarchyTreeType == HierarchyTreeType.MainModel)
                .Key
                .GetComponentInChildren<TextMeshProUGUI>()
                .text = _spaceManagerMediator.GetActiveSpaceName();
        }
        /// <summary>
        /// Switches off the highlight on every tab, then switches on the current model's. The main
        /// model's tab also gets a fixed color on its highlight image.
        /// </summary>
        private void HighlightSelectedTab()
        {
            if (_currentTreeModel == null)
            {
                return;
            }
            var selectedTab = _tabToTreeModelMap.FirstOrDefault(model => model.Value == _currentTreeModel).Key;
            foreach (var tabObject in _tabToTreeModelMap.Keys)
            {
                tabObject.GetComponent<HeaderTab>().HighlightedBackground.SetActive(false);
            }
            var highlightedImage = selectedTab.GetComponent<HeaderTab>().HighlightedBackground;
            highlightedImage.SetActive(true);
            //Manage space highlighted color
            if (_currentTreeModel.Tree.HierarchyTreeType == HierarchyTreeType.MainModel)
            {
                var spaceHighlightedColor = new Color(0.9529f, 0.3686f, 0.047f, 1f);
                highlightedImage.GetComponent<Image>().color = spaceHighlightedColor;
            }
        }
        /// <summary>
        /// Sets the current model and then re-syncs every part of the panel. InitCurrentTreeModel
        /// must run first, so the Update methods below see a model that is null only when the
        /// mediator has no models.
        /// </summary>
        public void OnTabClicked(TreeElementsModel treeModel)
        {
            _currentTreeModel = treeModel;
            InitCurrentTreeModel(_currentTreeModel);
            HighlightSelectedTab();
            UpdateSearchbarText();
            UpdateSelectionModeGui();
            UpdateFilterModeGui();
            UpdateListElements();
            UpdateMergeButtons();
        }

        /// <summary>
        /// The main model allows merge-out and reordering; any other model allows only merge-into.
        /// </summary>
        private void UpdateMergeButtons()
        {
            if (_currentTreeModel == null)
            {
                return;
            }

            if (_currentTreeModel.Tree.HierarchyTreeType == HierarchyTreeType.MainModel)
            {
                _spaceManagerGuiElement.EnableMergeIntoButton(false);
                _spaceManagerGuiElement.EnableMergeOutButton(true);
                _spaceManagerGuiElement.EnableMoveUpButton(true);
                _spaceManagerGuiElement.EnableMoveDownButton(true);
            }
            else
            {
                _spaceManagerGuiElement.EnableMergeIntoButton(true);
                _spaceManagerGuiElement.EnableMergeOutButton(false);
                _spaceManagerGuiElement.EnableMoveUpButton(false);
                _spaceManagerGuiElement.EnableMoveDownButton(false);
            }
        }

        /// <summary>
        /// Re-runs the full tab refresh for the current model.
        /// </summary>
        public void UpdateGui()
        {
            if (_spaceManagerGuiElement == null)
            {
                return;
            }
            OnTabClicked(_currentTreeModel);
        }
        /// <summary>
        /// Clears the current model when there are no models. It falls back to the first model when
        /// the given one is null or no longer listed. When the given model is non-null and still
        /// listed, the current model is left as it is rather than replaced by the argument.
        /// </summary>
        private void InitCurrentTreeModel(TreeElementsModel treeModel)
        {
            if (_treeModels == null || _treeModels.Count == 0)
            {
                _currentTreeModel = null;
                return;
            }
            if (treeModel != null)
            {
                if (!_treeModels.Contains(treeModel))
                {
                    _currentTreeModel = _treeModels.FirstOrDefault();
                }
            }
            else
            {
                _currentTreeModel = _treeModels.FirstOrDefault();
            }
        }

        /// <summary>
        /// Shows the last five tabs in sibling order and hides the rest. With 7 tabs, indexes 0 and
        /// 1 are hidden (i ≤ 7 − 6), _lastIndex becomes 6 and _initialIndex 2. The next button is
        /// hidden because the window already sits at the end.
        /// </summary>
        private void InitScrollTabButtons()
        {
            var tabObjects = _tabToTreeModelMap.Keys.OrderBy(t => t.transform.GetSiblingIndex()).ToList();
            tabObjects.ForEach(t => t.SetActive(true));

            if (tabObjects.Count > MAX_TAB_OBJECTS)
            {
                for (var i = 0; i <= tabObjects.Count - (MAX_TAB_OBJECTS + 1); i++)
                {
                    tabObjects[i].SetActive(false);
                }

                _lastIndex = tabObjects.Count - 1;
                _initialIndex = _lastIndex - 4;
                _spaceManagerGuiElement.EnableBrowseTabButtons(true);
                _spaceManagerGuiElement.BrowseButtonNext.SetActive(false);
            }
            else
            {
                _spaceManagerGuiElement.EnableBrowseTabButtons(false);
            }
        }

        /// <summary>
        /// Shifts the five-tab window one step. A positive value moves it toward later tabs, and
        /// any other value moves it toward earlier ones.
        /// </summary>
        public void Gui_ScrollTabs(int value)
        {
            var previousButton = _spaceManagerGuiElement.BrowseButtonPrevious;
            var nextButton = _spaceManagerGuiElement.BrowseButtonNext;
            // Ordered by sibling index, as in InitScrollTabButtons, so the window indexes refer to
            // the same tab order.
            var tabObjects = _tabToTreeModelMap.Keys.OrderBy(t => t.transform.GetSiblingIndex()).ToList();

            previousButton.SetActive(true);
            nextButton.SetActive(true);

            //Go to the next element
            if (value > 0)
            {
                _initialIndex++;
                _lastIndex++;

                // Stepping past the last tab is undone and nothing is re-shown. For example, with
                // 7 tabs and the window at 2 to 6 it stays at 2 to 6.
                if (_lastIndex > tabObjects.Count - 1)
                {
                    _initialIndex--;
                    _lastIndex--;
                    return;
                }

                // With 7 tabs, moving from 1–5 to 2–6 sets _lastIndex to 6, which is greater than
                // 5, so the next button is hidden.
                if (_lastIndex > tabObjects.Count - 2) { nextButton.SetActive(false); }

                foreach (var t in tabObjects)
                {
                    t.SetActive(false);
                }

                for (var i = _initialIndex; i <= _lastIndex; i++)
                {
                    tabObjects[i].SetActive(true);
                }
            }

            //Go to the previous element
            else
            {
                _initialIndex--;
                _lastIndex--;

                // Stepping before the first tab is undone in the same way.
                if (_initialIndex < 0)
                {
                    _initialIndex++;
                    _lastIndex++;
                    return;
                }

                if (_initialIndex == 0) { previousButton.SetActive(false); }

                foreach (var t in tabObjects)
                {
                    t.SetActive(false);
                }

                for (var i = _initialIndex; i <= _lastIndex; i++)
                {
                    tabObjects[i].SetActive(true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the current model's visible elements before handing them to the list.
        /// scrollIndex is the first row to show, and a null model shows an empty list.
        /// </summary>
        public void UpdateListElements(int scrollIndex = 0)
        {
            if (_spaceManagerGuiElement == null)
            {
                return;
            }

            if (_currentTreeModel == null)
            {
                _spaceManagerGuiElement.InitOrUpdateList(new List<HierarchyTreeElement>(), scrollIndex);
            }
            else
            {
                _currentTreeModel.UpdateElements();
                var elements = _currentTreeModel.AllVisibleHierarchyElements;
                _spaceManagerGuiElement.InitOrUpdateList(elements, scrollIndex);
            }
        }

        /// <summary>
        /// The dropdown index is the enum's integer value, so the dropdown's option order has to
        /// match HierarchyFilterModeType.
        /// </summary>
        private void UpdateFilterModeGui()
        {
            if (_currentTreeModel == null)
            {
                _spaceManagerGuiElement.UpdateFilterModeIndex(0);
            }
            else
            {
                _spaceManagerGuiElement.UpdateFilterModeIndex((int)CurrentFilterMode);
            }
        }

        /// <summary>
        /// The same integer mapping applies to SelectionModeType.
        /// </summary>
        private void UpdateSelectionModeGui()
        {
            if (_currentTreeModel == null)
            {
                _spaceManagerGuiElement.UpdateSelectionIndex(0);
            }
            else
            {
                _spaceManagerGuiElement.UpdateSelectionIndex((int)CurrentSelectionMode);
            }
        }

        private void UpdateSearchbarText()
        {
            if (_currentTreeModel == null)
            {
                _spaceManagerGuiElement.UpdateSearchbarInputField(string.Empty);
            }
            else
            {
                var currentSearchText = _currentTreeModel.SearchbarText;
                _spaceManagerGuiElement.UpdateSearchbarInputField(currentSearchText);
            }
        }

        /// <summary>
        /// Only stores the mode; unlike filter and search changes, it does not rebuild the list.
        /// </summary>
        public void Gui_SelectionModeChanged(int value)
        {
            _currentTreeModel.SelectionMode = (SelectionModeType)value;
        }

        public void Gui_FilterModeChanged(int value)
        {
            _currentTreeModel.FilterMode = (HierarchyFilterModeType)value;
            UpdateListElements();
        }

        public void Gui_SearchbarTextChanged(string text)
        {
            _currentTreeModel.SearchbarText = text;
            UpdateListElements();
        }

        /// <summary>
        /// Moves the selected model roots, other than the main model's, one place earlier as a
        /// block and rebuilds the order under the root node right after the "Space Objects" node.
        /// </summary>
        public void Gui_MoveUp()
        {
            var rootModel = _spaceManagerMediator.SpaceRootTree.HierarchyNodes.First();
            var spaceObjectsRoot = _spaceManagerMediator.SpaceRootTree.GetHierarchyNodeByName("Space Objects");
            var allChildren = rootModel.AllChildren;
            var allModelRoots = allChildren.Where(i => i.IsModelRoot && i.HierarchyTree.HierarchyTreeType != HierarchyTreeType.MainModel).ToList();
            var allSelectedModelRoots = allModelRoots.Where(i => i.IsSelected).ToList();
            var spaceIndex = allChildren.IndexOf(spaceObjectsRoot);
            // With no selection, IndexOf(null) gives −1, so the check below skips the move. When
            // the first selected root is already first, nothing moves either.
            var selectedIndex = allModelRoots.IndexOf(allSelectedModelRoots.FirstOrDefault());

            if (selectedIndex - 1 >= 0)
            {
                // Selected roots are regrouped as one block. With roots A, B, C, D and B and D
                // selected, the index is 1 and the order becomes B, D, A, C.
                allModelRoots.RemoveRange(allSelectedModelRoots);
                allModelRoots.InsertRange(selectedIndex - 1, allSelectedModelRoots);

                // The model subtrees are taken out of the root's children and reinserted after the
                // "Space Objects" node in the new root order.
                var allModelChildren = allModelRoots.SelectMany(i => i.AllChildren).ToList();
                allChildren.RemoveRange(allModelChildren);
                allChildren.InsertRange(spaceIndex + 1, allModelChildren);

                rootModel.AllChildren = allChildren;

                UpdateListElements();
            }
        }

        /// <summary>
        /// Moves the selected non-main model roots one place later as a block. This happens only
        /// when something is selected and the last selected root is not already last.
        /// </summary>
        public void Gui_MoveDown()
        {
            var rootModel = _spaceManagerMediator.SpaceRootTree.HierarchyNodes.First();
            var spaceObjectsRoot = _spaceManagerMediator.SpaceRootTree.GetHierarchyNodeByName("Space Objects");
            var allChildren = rootModel.AllChildren;
            var allModelRoots = allChildren.Where(i => i.IsModelRoot && i.HierarchyTree.HierarchyTreeType != HierarchyTreeType.MainModel).ToList();
            var allSelectedModelRoots = allModelRoots.Where(i => i.IsSelected).ToList();
            var spaceIndex = allChildren.IndexOf(spaceObjectsRoot);
            var selectedIndex = allModelRoots.IndexOf(allSelectedModelRoots.FirstOrDefault());

            if (selectedIndex >= 0 && allModelRoots.IndexOf(allSelectedModelRoots.LastOrDefault()) != allModelRoots.Count - 1)
            {
                allSelectedModelRoots?.ForEach(i => allModelRoots.Remove(i));
                // The insert index counts from the list after removal. With A, B, C and A
                // selected, removing gives B, C, and inserting at 1 gives B, A, C.
                allModelRoots.InsertRange(selectedIndex + 1, allSelectedModelRoots ?? new List<HierarchyTreeElement>());

                var allModelChildren = allModelRoots.SelectMany(i => i.AllChildren).ToList();
                allChildren.RemoveRange(allModelChildren);
                allChildren.InsertRange(spaceIndex + 1, allModelChildren);

                rootModel.AllChildren = allChildren;

                UpdateListElements();
            }
        }

        /// <summary>
        /// Exceptions thrown by the undo action are logged and not passed to the GUI caller. A null
        /// action does nothing.
        /// </summary>
        public void Gui_Undo()
        {
            try
            {
                _spaceManagerMediator.UndoRedoMediator.Actions.Undo?.Invoke();
            }

            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        /// <summary>
        /// Same handling as Gui_Undo for the redo action.
        /// </summary>
        public void Gui_Redo()
        {
            try
            {
                _spaceManagerMediator.UndoRedoMediator.Actions.Redo?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Forgets the tab GameObjects without destroying them; DestroyGui calls it before the
        /// panel is destroyed.
        /// </summary>
        private void Reset()
        {
            _tabToTreeModelMap.Clear();
        }

        #endregion GUI
    }
}
