/*
 * Shows a fixed number of tab slots as a rotating window over the profile's tab list, with the
 * selected tab in the center slot. Initialize creates HeaderSlotCount tab instances and highlights
 * the middle one. Each refresh maps every slot to a tab index relative to CurrentCenterIndex,
 * wrapping around the list, and rebinds the slot's click to that tab. Clicking a slot, or moving
 * left or right, recenters the window and runs the centered tab's action. Moves step past inactive
 * tabs.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.GlobalGUI.HeaderTabs
{
    /// <summary>
    /// Circular header class
    /// </summary>
    public class CircularHeader : BaseGUIHeader, ICalriNiaGUIHeader
    {
        // --- Serialized ---
        public Interactable ButtonLeft;
        public Interactable ButtonRight;

        public List<HeaderTab> ConfigTabs = new List<HeaderTab>();
        /// <summary>
        /// HeaderSlotCount / 2 is the center slot; with the default of 3, slot 1 is the center.
        /// </summary>
        public int HeaderSlotCount = 3;
        public int CurrentCenterIndex;

        // --- Methods ---
        /// <summary>
        /// Instantiates header tabs.
        /// </summary>
        public override void Initialize()
        {
            // Instantiate all header tabs into container
            for (var i = 0; i < HeaderSlotCount; i++)
            {
                var instantiatedHeaderTab = Instantiate(HeaderProfile.HeaderTabPrefab, Content).GetComponent<HeaderTab>();
                // Integer division picks the middle slot for odd counts (3 gives 1); for an even
                // count such as 4 it picks slot 2, the right one of the two middle slots.
                var centerSlot = HeaderSlotCount / 2;
                if (i == centerSlot)
                {
                    // Only the center slot's highlight is switched on, and only here; later
                    // refreshes change what the slots show but not which slot is highlighted.
                    instantiatedHeaderTab.HighlightedBackground.SetActive(true);
                }

                ConfigTabs.Add(instantiatedHeaderTab);
            }
        }

        /// <summary>
        ///     Setting the header tabs to selected and normal state
        /// </summary>
        public override void SetTabSelected(int index, bool invokeTabAction = false)
        {
            var headerTabContents = HeaderProfile.HeaderTabs;
            CurrentCenterIndex = index;

            Debug.Log("Changing selected index".Colored());
            for (var headerConfigIndex = 0; headerConfigIndex < HeaderSlotCount; headerConfigIndex++)
            {
                // Configure regular slot
                ConfigureTabAndActivateCenter(headerConfigIndex, GetTargetIndex(headerConfigIndex));
            }

            if (invokeTabAction)
            {
                // The action runs for the tab at index, which the loop above has just placed in
                // the center slot.
                headerTabContents[index].OnTabSelected();
            }
        }

        /// <summary>
        /// Updates header when language is changed / resets header
        /// </summary>
        public override void UpdateHeader()
        {
            var tabContentsCount = HeaderProfile.HeaderTabs.Count;

            for (var configIndex = 0; configIndex < HeaderSlotCount; configIndex++)
            {
                var targetHeaderTabIndex = GetTargetIndex(configIndex);

                ConfigureTabAndActivateCenter(configIndex, targetHeaderTabIndex);
            }
        }

        private void ConfigureTabAndActivateCenter(int configIndex, int headerTabIndex)
        {
            var headerTabContent = HeaderProfile.HeaderTabs[headerTabIndex];
            var configTab = ConfigTabs[configIndex];
            var headerTabAction = configTab.GetComponentInChildren<CalriNiaAction>(true);
            configTab.UpdateLabelAndTexture(headerTabContent.LabelText2, headerTabContent.Icon);
            // The closure captures the tab index for this refresh, so rebinding on every refresh
            // keeps each slot's click tied to the tab it currently shows.
            headerTabAction.SetAction(() => Tab_Clicked(headerTabIndex));
            headerTabAction.SetEnabledState(headerTabContent.IsActive);
        }

        private void Tab_Clicked(int clickedTabIndex)
        {
            var selectedIndex = CurrentCenterIndex;
            var totalNumberOfTabs = HeaderProfile.HeaderTabs.Count;

            if (0 <= clickedTabIndex && clickedTabIndex <= totalNumberOfTabs)
            {
                selectedIndex = clickedTabIndex;
            }

            // Recentering runs through UpdateHeaderTabContent, so a click both redraws the slots
            // and runs the new center tab's action.
            UpdateHeaderTabContent(selectedIndex);
        }

        private void UpdateHeaderTabContent(int centerIndex)
        {
            CurrentCenterIndex = centerIndex;
            var headerTabContents = HeaderProfile.HeaderTabs;

            for (var configIndex = 0; configIndex < HeaderSlotCount; configIndex++)
            {
                var headerTabIndex = GetTargetIndex(configIndex);

                ConfigureTabAndActivateCenter(configIndex, headerTabIndex);

                // Only the slot at the center position runs its tab's OnTabSelected, so one
                // recenter runs one tab action.
                if (configIndex == (HeaderSlotCount / 2))
                {
                    headerTabContents[headerTabIndex].OnTabSelected();
                }
            }
        }

        private int GetTargetIndex(int tabIndex)
        {
            var tabCount = HeaderProfile.HeaderTabs.Count;
            // Slot 0 shows the tab HeaderSlotCount / 2 before the center, wrapping across the tab
            // count. For example, 5 tabs with center 0 and 3 slots give slots 4, 0, 1.
            var targetIndex = CurrentCenterIndex + tabIndex - (HeaderSlotCount / 2);
            if (targetIndex < 0)
            {
                targetIndex = targetIndex + tabCount;
            }
            else if (targetIndex >= tabCount)
            {
                targetIndex = targetIndex - tabCount;
            }

            return targetIndex;
        }

        public void MoveRight()
        {
            // Moving right past the last tab wraps to index 0.
            CurrentCenterIndex += 1;
            if (CurrentCenterIndex >= HeaderProfile.HeaderTabs.Count)
            {
                CurrentCenterIndex = 0;
            }

            // CheckIfMoveIsAllowed calls MoveRight again while the new center is inactive, so the
            // move keeps stepping until it reaches an active tab. With tabs [active, inactive,
            // active] and center 0, one call lands on 2.
            CheckIfMoveIsAllowed(() => MoveRight());
        }

        private void CheckIfMoveIsAllowed(System.Action moveAction)
        {
            // When no tab is active the method returns before calling the move again, which ends
            // the stepping. The center index has already changed by then, but the slots are not
            // redrawn.
            var activeTabCount = HeaderProfile.HeaderTabs.Count(t => t.IsActive);
            if (activeTabCount == 0)
            {
                return;
            }

            if (!HeaderProfile.HeaderTabs[CurrentCenterIndex].IsActive)
            {
                moveAction?.Invoke();
            }
            else
            {
                // An active center is shown and its action run through the same path as a click.
                UpdateHeaderTabContent(CurrentCenterIndex);
            }
        }

        public void MoveLeft()
        {
            CurrentCenterIndex -= 1;
            if (CurrentCenterIndex < 0)
            {
                // Moving left from index 0 wraps to the last tab.
                CurrentCenterIndex = HeaderProfile.HeaderTabs.Count - 1;
            }

            CheckIfMoveIsAllowed(() => MoveLeft());
        }
    }
}
