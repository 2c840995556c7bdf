/*
 * Feeds a ScrollableList with a page of drop-down items filtered for the current XR device and
 * reports selections back by index. InitializeList stores the full list and builds an active list
 * from it. The active list holds every device-independent item, followed by the device-dependent
 * items that match the active device. The first page of the active list is then pushed to the
 * scrollable list. Scroll events push the page that starts at the new top position. Awake
 * subscribes to platform changes, which rebuild everything from the stored full list, and installs
 * the selection callback; OnDestroy removes both subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    /// <summary>
    /// For updating a ScrollableList associated with a drop-down.
    /// </summary>
    public class UpdateDropDownList : MonoBehaviour
    {
        #region public veriable

        // -- GameObject Reference
        public ScrollableList ScrollableList;

        #endregion public veriable

        #region private veriable

        /// <summary>
        /// _currentList is the unfiltered input and is what selection indices refer to;
        /// _currentActiveList is the filtered, reordered view that paging indices refer to.
        /// </summary>
        private List<DropDownItemContainer> _currentList;
        private List<DropDownItemContainer> _currentActiveList;

        private ICalriNiaPlatformProvider _platformProvider;

        #endregion private veriable

        #region public methode

        /// <summary>
        /// Initialize the list.
        /// </summary>
        /// <param name="list">The items to initialise the list with.</param>
        public void InitializeList(List<DropDownItemContainer> list)
        {
            // A null or empty list leaves the previous lists untouched; this also makes a platform
            // change that arrives before any valid call return here.
            if (list == null || list.Count == 0)
            {
                return;
            }

            _currentList = list;
            _currentActiveList = GetActiveDropdownContainers(list);

            // At most TargetItemCount items are shown. With 12 active items and a target of 5,
            // items 0 to 4 are sent along with a total count of 12.
            var itemCountToDisplay = ScrollableList.TargetItemCount > _currentActiveList.Count ? _currentActiveList.Count : ScrollableList.TargetItemCount;
            var firstItems = _currentActiveList.GetRange(0, itemCountToDisplay);

            ScrollableList.UpdateListItems(firstItems, 0, _currentActiveList.Count);
        }

        #endregion public methode

        /// <summary>
        /// Triggered when a list item is selected.
        /// </summary>
        /// <param name="selectedItem">The list item that is selected.</param>
        private void DropDownElementSelected(DropDownItemContainer selectedItem)
        {
            // Get the index of the item that was selected in the list.
            var index = _currentList.IndexOf(selectedItem);
            var outputString = "Element selected: ";
            if (selectedItem.UseText)
            {
                outputString += selectedItem.Text;
            }

            if (selectedItem.UseLocaID)
            {
                outputString += selectedItem.LocalizedString.TableEntryReference.Key;
            }

            outputString += $" | with ID: {index}";

            // IndexOf searches the unfiltered list, so subscribers get the item's position in the
            // list passed to InitializeList, not its place on screen; an item not found gives -1.
            UpdateIndex?.Invoke(this, index);
        }

        /// <summary>
        /// Updates the scrollable list when a change happens in the scroll bar.
        /// </summary>
        /// <param name="sender">The scrollable list that was scrolled</param>
        /// <param name="args">Event args containing the new top index</param>
        private void SrollableList_VerticalScrollUpdated(object sender, VerticalScrollUpdateIDEventArgs args)
        {
            // In a two-column layout each row holds two items, so the top row ID is doubled to get
            // the first item index: row 3 maps to item 6.
            var bestactiveIndex = ScrollableList.IsTwoColumnContentField ? args.NewTopID * 2 : args.NewTopID;
            var targetCount = ScrollableList.TargetItemCount;
            var currentListCount = _currentActiveList.Count;
            // Near the end of the list the page is cut to the remaining items. With 10 active
            // items, a start of 8 and a target of 5, 8 + 5 >= 10, so 2 items (8 and 9) are taken.
            var targetItemCount = (bestactiveIndex + targetCount) >= currentListCount ? currentListCount - bestactiveIndex : targetCount;
            var partToUpdate = _currentActiveList.GetRange(bestactiveIndex, targetItemCount);
            ScrollableList.UpdateListItems(partToUpdate, bestactiveIndex, _currentActiveList.Count);
        }

        #region event

        // Raised with the index of the selected element.
        public event System.EventHandler<int> UpdateIndex;

        #endregion event

        #region MonoBehaviour Methodes

        private void Awake()
        {
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
            // Scrolling and selection both go through this ScrollableList reference, so it must be
            // assigned before Awake runs.
            ScrollableList.VerticalScrolled += SrollableList_VerticalScrollUpdated;
            ScrollableList.ListItemActionContainer = new DropDownActions
                                                     {
                                                         DropDownElementSelected = DropDownElementSelected,
                                                     };
        }

        /// <summary>
        /// Calling InitializeList on the stored full list filters it again for the new active
        /// device and redraws from the first item.
        /// </summary>
        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            InitializeList(_currentList);
        }

        private List<DropDownItemContainer> GetActiveDropdownContainers(List<DropDownItemContainer> items)
        {
            // The provider is looked up again here, and the device model is read from its mixed
            // reality platform's active device.
            _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
            var currentDevice = _platformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel;

            var activeList = new List<DropDownItemContainer>();
            // A device-dependent item is kept only when IsFlagSet reports the current device in
            // the item's DeviceModel.
            var deviceDependentContainers = items.Where(i => i.IsDeviceDependent && i.DeviceModel.IsFlagSet(currentDevice))
                                                 .ToList();
            var notDeviceDependentContainers = items.Where(i => !i.IsDeviceDependent).ToList();
            // Device-independent items come first, so the shown order can differ from the input
            // order: an input of [A device-dependent, B independent] shows as [B, A].
            activeList.AddRange(notDeviceDependentContainers);
            activeList.AddRange(deviceDependentContainers);
            return activeList;
        }

        private void OnDestroy()
        {
            _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
            ScrollableList.VerticalScrolled -= SrollableList_VerticalScrollUpdated;
        }

        #endregion MonoBehaviour Methodes
    }
}
