/*
 * Lays out one tab per profile entry in a flat row and tracks a single selected tab. It adds two
 * things to a plain flat header. One is an optional array of game objects, where only the object
 * at the selected tab's index is active. The other is a HeaderTabChange event raised with the new
 * index. Initialize builds a TabData record for each entry and binds each tab's click to
 * SetTabSelected with the action flag set. SetTabSelected moves the highlight and, when asked,
 * runs the entry's action, switches the matching object and raises the event. Index -1 clears
 * every highlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;
using UnityEngine.Serialization;
using UtilityBox;

namespace CalriNia.ARES.GlobalGUI.HeaderTabs
{
    public class ExtendedFlatHeader : BaseGUIHeader, ICalriNiaGUIHeader
    {
        // -- Flat Header --
        /// <summary>
        /// Gets invoked when the header tab changes index by clicking on tab within the header.
        /// </summary>
        public event Action<int> HeaderTabChange;

        // --- Serialize ---
        [Tooltip("Optional gameObject to enable when respective tab is clicked. Ex:- First tab enables gameObject at index 0, second tab at index 1 and so on.")]
        [SerializeField]
        private GameObject[] _tabObjectsToEnable;

        // --- Components ---
        //-------Not serializable ------
        private readonly List<TabData> _tabData = new List<TabData>();
        /// <summary>
        /// Starts at 0, the first tab, although no tab is highlighted until SetTabSelected runs.
        /// </summary>
        private int _currentSelectedTabIndex;

        /// <summary>
        /// Instantiates header tabs.
        /// </summary>
        public override void Initialize()
        {
            // Clears the records from any earlier call; tab instances already under Content are
            // not removed here.
            _tabData.Clear();

            var tabContentsCount = HeaderProfile.HeaderTabs.Count;

            for (var i = 0; i < tabContentsCount; i++)
            {
                var instantiatedHeaderTab = Instantiate(HeaderProfile.HeaderTabPrefab, Content).GetComponent<HeaderTab>();
                var interactable = instantiatedHeaderTab.HeaderInteractable;

                var headerTabContent = HeaderProfile.HeaderTabs[i];
                // Entries the profile marks inactive start with a disabled interactable, and
                // ConfigureTab also disables their action.
                interactable.IsEnabled = headerTabContent.IsActive;

                var tabData = new TabData
                              {
                                  Tab = instantiatedHeaderTab,
                                  Interactable = interactable,
                                  TabIndex = i,
                                  TabContent = HeaderProfile.HeaderTabs[i],
                              };

                _tabData.Add(tabData);
                ConfigureTab(tabData);
            }

            // At start every object is hidden and the first one is shown, matching the initial
            // selected index of 0.
            if (_tabObjectsToEnable.IsValidList())
            {
                _tabObjectsToEnable.SetEnabled(false);
                EnableActiveTabObject(0);

                if (_tabObjectsToEnable.Length != _tabData.Count)
                {
                    Debug.LogError("Object count needs to be equal to tabs count");
                }
            }
        }

        private void OnTabSelected(int headerTabIndex)
        {
            var tabContentsCount = HeaderProfile.HeaderTabs.Count;

            // The entry's action runs only for an in-range index, but the object switch and
            // HeaderTabChange still happen for any index passed in.
            if (headerTabIndex > -1 && headerTabIndex < tabContentsCount)
            {
                // -- Perform assigned action on the tab
                var headerTabContent = HeaderProfile.HeaderTabs[headerTabIndex];
                headerTabContent.OnTabSelected();
            }

            EnableActiveTabObject(headerTabIndex);
            OnHeaderTabsChanged(headerTabIndex);
        }

        private void OnHeaderTabsChanged(int headerTabIndex)
        {
            HeaderTabChange?.Invoke(headerTabIndex);
        }

        private void EnableActiveTabObject(int headerTabIndex)
        {
            if (!_tabObjectsToEnable.IsValidList())
            {
                return;
            }

            // Every object is hidden first, so for an out-of-range index none stays visible and an
            // error is logged.
            _tabObjectsToEnable.SetEnabled(false);

            if (_tabObjectsToEnable.IsValidIndex(headerTabIndex))
            {
                var objectToEnable = _tabObjectsToEnable[headerTabIndex];

                if (objectToEnable.IsValid())
                {
                    objectToEnable.SetActive(true);
                }
            }
            else
            {
                Debug.LogError("Object index is invalid");
            }
        }

        /// <summary>
        /// Updates header when language is changed / resets header
        /// </summary>
        public override void UpdateHeader()
        {
            for (var i = 0; i < _tabData.Count; i++)
            {
                var tabData = _tabData[i];
                var headerTabContent = tabData.TabContent;
                tabData.Tab.UpdateLabelAndTexture(headerTabContent.LabelText2, headerTabContent.Icon);
            }

            // The stored selection is reapplied without the action flag, so refreshing labels does
            // not run a tab's action again.
            SetTabSelected(_currentSelectedTabIndex);
        }

        private void ConfigureTab(TabData tabData)
        {
            var headerTabAction = tabData.Tab.GetComponentInChildren<CalriNiaAction>(true);
            // The closure captures this tab's record, so each click passes that tab's own index
            // and asks for its action to run.
            headerTabAction.SetAction(() => HeaderTab_TabSelected(tabData.TabIndex, true));
            var headerTabContent = tabData.TabContent;
            headerTabAction.SetEnabledState(headerTabContent.IsActive);
        }

        private void HeaderTab_TabSelected(int clickedTabIndex, bool invokeAction = false)
        {
            SetTabSelected(clickedTabIndex, invokeAction);
        }

        /// <summary>
        /// Setting the header tabs to selected and normal state
        /// </summary>
        public override void SetTabSelected(int clickedTabIndex, bool invokeAction = false)
        {
            // The old highlight is cleared only if the stored index is still in range, which skips
            // -1.
            if (_currentSelectedTabIndex > -1 && _currentSelectedTabIndex < _tabData.Count)
            {
                _tabData[_currentSelectedTabIndex].Tab.HighlightedBackground.SetActive(false);
            }

            if (clickedTabIndex > -1 && clickedTabIndex < _tabData.Count)
            {
                _tabData[clickedTabIndex].Tab.HighlightedBackground.SetActive(true);
            }

            _currentSelectedTabIndex = clickedTabIndex;

            // -1 is the value DeselectAllTabs passes; it clears every tab's highlight, not only
            // the previous one.
            if (clickedTabIndex == -1)
            {
                SetAllTabsDeselected();
            }

            // Clicks always pass true here, while UpdateHeader and DeselectAllTabs pass false and
            // so only change highlights.
            if (invokeAction)
            {
                OnTabSelected(clickedTabIndex);
            }
        }

        private void SetAllTabsDeselected()
        {
            foreach (var tabData in _tabData)
            {
                var highlightedBackground = tabData.Tab.HighlightedBackground;
                highlightedBackground.SetActive(false);
            }
        }

        public void DeselectAllTabs()
        {
            SetTabSelected(-1);
        }
    }
}
