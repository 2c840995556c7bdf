using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.VeldeLin.Definitions.UserInterface;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// Instantiates Tabs based on a given set of predefined Tab structures (<see cref="TabDataContainer"/>)
    /// and acts as the central point to interact with those tabs.
    /// </summary>
    public class TabHeaderHandler : MonoBehaviour
    {
        /// <summary>
        /// Only read at Start; when false, another script must call Initialize or the lifecycle
        /// methods do nothing.
        /// </summary>
        [SerializeField]
        [Tooltip("Will instantiate the Tabs automatically when defined (otherwise the public Initialize() must be called from another script).")]
        private bool _initOnStart;

        [SerializeField]
        private CanvasHeaderTab _tabObject;

        [SerializeField]
        private RectTransform _tabSpawnTransform;

        [SerializeField]
        private List<TabDataContainer> _tabDataContainers;

        [SerializeField]
        [Tooltip("Will restore previously selected Tabs after being disabled and enabled again.")]
        private bool _restoreLastSelectedTab = true;

        [SerializeField]
        [Tooltip("The default Tab to be used if defined.")]
        private int _defaultTabIndex = -1;

        /// <summary>
        /// Prevents the deselection of Tabs (one of the Tabs will always be active -> Use in combination with _defaultTabIndex).
        /// This will not work as expected in case Data Binding is used for the Tabs and is actively set by another Source!
        /// </summary>
        [SerializeField]
        [Tooltip("Prevents the deselection of Tabs (one of the Tabs will always be active -> Use in combination with _defaultTabIndex).\n" +
                 "This will not work as expected in case Data Binding is used for the Tabs and is actively set by another Source!")]
        private bool _preventTabDeselection;

        /// <summary>
        /// Applies the given rotation to all Icons of the Tabs (e.g. when using the Tabs vertical instead of horizontal.
        /// </summary>
        [SerializeField]
        [Tooltip("Applies the given rotation to all Icons of the Tabs (e.g. when using the Tabs vertical instead of horizontal.")]
        private float _iconRotation;

        private List<CanvasHeaderTab> _allTabs = new List<CanvasHeaderTab>();

        private bool _isInitialized;

        private int? _selectedIndex;
        private int? _lastStateIndex;

        private bool _isSwitchingTab;

        /// <summary>
        /// False when no tabs were created.
        /// </summary>
        private bool IsAnyTabEnabled => _allTabs.Any(tab => tab.CalriNiaAction.InteractableComponent.IsEnabled);

        #region LifeCycle Methods

        private void Start()
        {
            if (_initOnStart)
            {
                Initialize();
            }
        }

        private void OnEnable()
        {
            if (!_isInitialized)
                return;

            //Restore previous state (tab) persistent!
            if (_selectedIndex == null && IsAnyTabEnabled)
            {
                if (_restoreLastSelectedTab && _lastStateIndex.HasValue)
                {
                    SetTabSelected(_lastStateIndex.Value);
                    return;
                }

                if (_preventTabDeselection && _defaultTabIndex >= 0)
                {
                    SetTabSelected(_defaultTabIndex);
                    return;
                }
            }
        }

        private void OnDisable()
        {
            if (!_isInitialized)
                return;

            // Must run before the loop below, because deselecting a tab clears _selectedIndex.
            // Null here means nothing was selected, and nothing is restored on enable.
            _lastStateIndex = _selectedIndex;

            for (var i = 0; i < _tabDataContainers.Count; i++)
            {
                var tabDataContainer = _tabDataContainers[i];

                if (tabDataContainer.DisableOnHandlerBeingDisabled)
                {
                    SetIndividualTabSelected(i, false);

                    if (tabDataContainer.IsBindable)
                    {
                        // Pushes the deselected state into the bound data model, since the toggle
                        // change alone is not written back to the source here.
                        tabDataContainer.AresToggleBinder.ForceUpdateBindingSource();
                    }
                }
            }
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Instantiates the orders Tabs for this component.
        /// </summary>
        public void Initialize()
        {
            // Repeated calls are ignored. The flag is set only after every tab exists, so OnEnable
            // and OnDisable skip work until then.
            if (_isInitialized)
                return;

            for (int index = 0; index < _tabDataContainers.Count; index++)
            {
                // A for loop's variable is shared across iterations, so lambdas capturing index
                // would all see its final value (the tab count); this per-iteration copy gives
                // each tab its own index.
                var tabIndex = index;   //NOTE:   DO NOT USE TAB INDEX DIRECTLY in the following UnityActions!
                var tabDataContainer = _tabDataContainers[tabIndex];

                #region Resource-dependent initialization actions

                var instance = Instantiate(_tabObject, _tabSpawnTransform);
                instance.UpdateTextAndIcon(tabDataContainer.LocalizedString, tabDataContainer.Icon);

                //The icon offset can be set for potential Tab Headers displayed on the side of the help content (when using vertically aligned Tabs)
                if (_iconRotation != 0)
                    instance.SetIconRotation(_iconRotation);

                #endregion

                #region Button-Press/ -Selection and Binding Setup

                instance.CalriNiaAction.AddToggleListener(
                    new UnityAction(() =>
                    {
                        Gui_TabSelected(tabIndex);
                    }),
                    new UnityAction(() =>
                    {
                        Gui_TabDeselected(tabIndex);
                    }));
                _allTabs.Add(instance);

                //Data bindings:
                //  Default: Value -> Source Data Model Binding (dataflow mode is set TO value to prevent potential late downstream errors)
                if (tabDataContainer.IsBindable)
                {
                    tabDataContainer.AresToggleBinder = instance.CalriNiaAction.gameObject.AddComponent<AresToggleBinder>();
                    tabDataContainer.AresToggleBinder.BindingPath = tabDataContainer.BindingPath;

                    //In some cases this is really what you want. This sets the source to be updates when the enabled state of the behaviour is changed.
                    //However, this has to be implemented with caution because if the DataModel the Binder is bound to has elements that provide
                    //  certain functionality (OnLoadingProcessChange event to derive the LoadingStateIteration for example), this will break!
                    if (tabDataContainer.DisableOnHandlerBeingDisabled)
                    {
                        // Inside this branch the assigned value is always true.
                        tabDataContainer.AresToggleBinder.DoUpdateSourceOnEnabledStateChanged = tabDataContainer.DisableOnHandlerBeingDisabled;
                        tabDataContainer.AresToggleBinder.DoAsyncDisabling = true;
                    }
                }

                #endregion

                #region Default Setup

                // Selection happens inside the loop, right after this tab was added to _allTabs,
                // so SetIndividualTabSelected can index it. A default index at or beyond the
                // number of containers selects nothing.
                if (_defaultTabIndex != -1 && index == _defaultTabIndex)
                {
                    // applies required settings to the respective instance!
                    SetTabSelected(index);
                }

                #endregion
            }

            _isInitialized = true;
        }

        public void SetTabSelectedOrDeselected(int index, bool isSelected)
        {
            // Negative indices are ignored. An index at or above the tab count throws from the
            // list indexer.
            if (index < 0)
                return;

            if (isSelected)
                SetTabSelected(index);
            else
            {
                SetIndividualTabSelected(index, false);
            }
        }

        public void SetTabSelectedOrDeselected(TabHeaderIndexStatePair indexStatePair) =>
            SetTabSelectedOrDeselected(indexStatePair.Index, indexStatePair.IsSelected);

        public void EnableOrDisableAllTab(bool isEnable)
        {
            for (int i = 0; i < _allTabs.Count; i++)
            {
                EnableTabAtIndex(i, isEnable);
            }
        }

        #endregion


        #region Individual Methods

        private void Gui_TabSelected(int selectedIndex)
        {
            _isSwitchingTab = true;

            // A lifted comparison is false for null, so this runs only when a tab is selected.
            if (_selectedIndex >= 0)
            {
                // This will deselect a selected Tab (in case one is already selected) without altering the selected states of the Toggles internally!
                SetIndividualTabSelected(_selectedIndex.Value, false);
            }

            // This will select the given tab with altering the (passed) selected states of the Toggles internally (NO recursion because of internal dictionary state checks)!
            SetTabSelected(selectedIndex);
        }

        private void Gui_TabDeselected(int index)
        {
            // With prevention on, clicking the selected tab off turns it back on instead of
            // leaving no tab active.
            if (_preventTabDeselection && index == _selectedIndex)
                SetIndividualTabSelected(index, true);
            else
                SetIndividualTabSelected(index, false);
        }

        private void SetTabSelected(int selectedIndex)
        {
            // This will deselect a selected Tab (in case one is already selected) without altering the selected states of the Toggles internally!
            _isSwitchingTab = true;
            if (_selectedIndex != null)
                SetIndividualTabSelected(_selectedIndex.Value, false);
            _isSwitchingTab = false;

            // This will select the given tab with altering the (passed) selected states of the Toggles internally (NO recursion because of internal dictionary state checks)!
            SetIndividualTabSelected(selectedIndex, true);
        }

        /// <summary>
        /// Selecting only records the new index and does not clear the previous tab. Callers must
        /// deselect it first, as SetTabSelected does. Deselecting a tab that is not the current one
        /// raises no event, but its toggle is still set off below.
        /// </summary>
        private void SetIndividualTabSelected(int index, bool isSelected)
        {
            var toggleButton = _allTabs[index];
            var allTabIndexDataModelPairs = _tabDataContainers[index];

            if (isSelected)
            {
                _selectedIndex = index;
                OnTabSelected(allTabIndexDataModelPairs);
            }
            else
            {
                if (_selectedIndex == index)
                {
                    _selectedIndex = null;
                    OnTabDeselected(allTabIndexDataModelPairs);

                    //Prevent deselection
                    if (_preventTabDeselection && _defaultTabIndex != -1 && !_isSwitchingTab)
                    {
                        SetIndividualTabSelected(_defaultTabIndex, true);
                    }
                }
            }

            #region Update Toggle UI

            var toggle = toggleButton.CalriNiaAction.InteractableComponent;

            if (toggle.IsToggled != (_selectedIndex == index))
                toggle.IsToggled = _selectedIndex == index;

            #endregion

            #region Local Methods

            void OnTabSelected(TabDataContainer selectedTabDataContainer) => selectedTabDataContainer.TabSelected?.Invoke();

            void OnTabDeselected(TabDataContainer selectedTabDataContainer) => selectedTabDataContainer.TabDeselected?.Invoke();

            #endregion
        }

        private void EnableTabAtIndex(int index, bool isEnable)
        {
            // Runs for both enabling and disabling, so changing a tab's enabled state always
            // clears its selection.
            SetIndividualTabSelected(index, false);

            //Set Enable state of individual Toggle instance
            var toggleButton = _allTabs[index].CalriNiaAction.InteractableComponent;
            toggleButton.IsEnabled = isEnable;
        }

        /// <summary>
        /// Mostly used with Unity event systems (like button clicks and similar component-inspector combinations.
        /// </summary>
        /// <param name="tabIndex"></param>
        /// <param name="doEnable"></param>
        [UsedImplicitly]
        public void EnableOrDisableTabAtIndex(int tabIndex, bool doEnable) => EnableTabAtIndex(tabIndex, doEnable);

        #endregion
    }
}
