/*
 * Lays out one tab per profile entry in a flat row and tracks a single selected tab, whose
 * highlight background is shown. Initialize creates the tab prefab under Content for each entry,
 * records it in a TabData list and binds the tab's click to SetTabSelected with the action flag
 * set. A click therefore both moves the highlight and runs the entry's TabAction. Callers can read
 * the tab records and the selected index, deselect everything with index -1, and turn tab
 * interaction on or off for one tab or for all of them.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Localization;
using UtilityBox;

namespace CalriNia.ARES.GlobalGUI.HeaderTabs
{
    public class FlatHeader : BaseGUIHeader, ICalriNiaGUIHeader
    {
        // -- Common --
        private readonly List<TabData> _tabData = new List<TabData>();

        // -- Flat Header --
        private int _currentSelectedTabIndex;

        /// <summary>
        /// Returns the internal list itself, so callers that change it change the header's own
        /// records.
        /// </summary>
        public List<TabData> Tabs => _tabData;

        public int CurrentSelectionTabIndex => _currentSelectedTabIndex;

        /// <summary>
        /// Initializes  and instantiated header tabs.
        /// </summary>
        public override void Initialize()
        {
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

        private void HeaderTab_TabSelected(int tabIndex, bool invokeAction = false)
        {
            SetTabSelected(tabIndex, invokeAction);
        }

        /// <summary>
        /// Setting the header tabs to selected and normal state
        /// </summary>
        public override void SetTabSelected(int clickedTabIndex, bool invokeAction = false)
        {
            if (_currentSelectedTabIndex > -1 && _currentSelectedTabIndex < _tabData.Count)
            {
                var highlightedBackground = _tabData[_currentSelectedTabIndex].Tab.HighlightedBackground;

                //this can be null when tried to create a new guielement while the menu is selected
                if (highlightedBackground != null)
                {
                    highlightedBackground.SetActive(false);
                }
            }

            // Only an in-range index gets a highlight, but the value is stored as it is, so
            // UpdateHeader later reapplies the same index.
            if (clickedTabIndex > -1 && clickedTabIndex < _tabData.Count)
            {
                _tabData[clickedTabIndex].Tab.HighlightedBackground.SetActive(true);
            }

            _currentSelectedTabIndex = clickedTabIndex;

            if (clickedTabIndex == -1)
            {
                SetAllTabsDeselected();
            }

            if (invokeAction)
            {
                OnTabSelected(clickedTabIndex);
            }
        }

        private void OnTabSelected(int headerTabIndex)
        {
            // Out-of-range indices, including the -1 used for deselection, run no action.
            if (headerTabIndex <= -1 || headerTabIndex >= _tabData.Count)
            {
                return;
            }

            _tabData[headerTabIndex].TabContent.OnTabSelected();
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

        /// <summary>
        /// This overrides each tab's enabled state, including tabs the profile marks inactive, so
        /// passing true enables those as well.
        /// </summary>
        public void MakeHeaderInteractable(bool value)
        {
            foreach (var tabData in _tabData)
            {
                tabData.Interactable.IsEnabled = value;
            }
        }

        /// <summary>
        /// The index is not range-checked; a value outside 0 to Count - 1 throws
        /// ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        public void DeactivateTab(int tabIndex)
        {
            _tabData[tabIndex].Interactable.IsEnabled = false;
        }

        public void ActivateTab(int tabIndex)
        {
            _tabData[tabIndex].Interactable.IsEnabled = true;
        }
    }
}
