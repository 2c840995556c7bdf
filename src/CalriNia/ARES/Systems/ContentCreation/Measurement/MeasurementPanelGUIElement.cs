/*
 * Drives the measurement panel: a header of mode tabs, an active toggle, a hand-selection dropdown
 * and a scrollable list of measurements. Initialize must run first. It stores the actions, wires
 * the toggle, and gives the list a container whose callbacks route deletes and unit-system queries
 * back through MeasurementGUIActions. It then clears the list and syncs the dropdown to the
 * manager's current hand. UpdateMeasurements caches the content and redraws it from the current
 * top index, and scrolling redraws from the new top. When _isNotSupported is set, Initialize,
 * UpdateMeasurements, scrolling and deletes return early.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.VeldeLin.Utilities.FloatUtilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class MeasurementPanelGUIElement : BasePanelGUIElement
    {
        [SerializeField]
        private FlatHeader _header;
        [SerializeField]
        private AresScrollableList _measurementScrollableList;
        /// <summary>
        /// When true, the panel skips all wiring, so the guarded methods stay inert.
        /// </summary>
        [SerializeField]
        private bool _isNotSupported;

        /// <summary>
        /// Action that toggles the active state of the measurement
        /// </summary>
        [SerializeField] CalriNiaAction _toggle;
        /// <summary>
        /// Top index passed to the list when content or units change.
        /// </summary>
        private int _currentContentIndex;
        public CanvasRegularDropDown HandTypeDropdown;
        public List<DropDownItemContainer> HandTypeDropdownContainers = new List<DropDownItemContainer>();
        /// <summary>
        /// Replaced by reference on each UpdateMeasurements call; scrolling and unit changes
        /// re-read it.
        /// </summary>
        List<DistanceMeasurement> _currentContent = new List<DistanceMeasurement>();
        [Inject]
        private MeasurementPanelMediator _measurementPanelMediator;
        /// <summary>
        /// These positions must match the order of the items in HandTypeDropdownContainers.
        /// </summary>
        private const int LEFT_HAND_DROPDOWN_INDEX = 0;
        private const int RIGHT_HAND_DROPDOWN_INDEX = 1;
        MeasurementGUIActions _actions;
        MeasurementPanelGUIProfile _profile;
        /// <summary>
        /// Resolved through the injected mediator on every access.
        /// </summary>
        private MeasurementManager _measurementManager => _measurementPanelMediator.MeasurementManager;

        public void Initialize(MeasurementGUIActions actions, MeasurementPanelGUIProfile profile)
        {
            if (_isNotSupported)
                return;

            _actions = actions;
            _profile = profile;

            _toggle.AddToggleListener(ActiveToggleChanged);

            var listItemActionContainer = new MeasurementListItemActionContainer
            {
                DeleteMeasurement = MeasurementItem_DeletedMeasurement,
                GetCurrentUnitsSystem = MeasurementItem_CurrentUnitsSystem
            };
            _measurementScrollableList.ListItemActionContainer = listItemActionContainer;
            _measurementScrollableList.VerticalScrolled += ListVerticalScroll;


            List<object> list = new List<object>();
            // An empty list with top index 0 and count 0 clears the rows until the first
            // UpdateMeasurements call.
            _measurementScrollableList.UpdateListItems(list, 0, 0);

            HandTypeDropdown.InitializeDropDownItems(HandTypeDropdownContainers, SetHandTypeDropdownIndex, 0);

            var currentHandTypeIndex = _measurementManager.CurrentMeasurementHandType;
            // Overwrites the default index 0 given above, so the title reflects the manager's
            // actual hand.
            UpdateHandTypeDropdownIndex(currentHandTypeIndex);
        }

        private void SetHandTypeDropdownIndex(int value)
        {
            // Indices other than the two hand positions leave the manager unchanged.
            switch (value)
            {
                case LEFT_HAND_DROPDOWN_INDEX:
                    _measurementManager.SetMeasurementHandType(Handedness.Left);
                    break;
                case RIGHT_HAND_DROPDOWN_INDEX:
                    _measurementManager.SetMeasurementHandType(Handedness.Right);
                    break;
                default:
                    break;
            }
        }

        private void UpdateHandTypeDropdownIndex(Handedness handedness)
        {
            int dropDownIndex;
            switch (handedness)
            {
                case Handedness.Left:
                    dropDownIndex = LEFT_HAND_DROPDOWN_INDEX;
                    break;
                case Handedness.Right:
                    dropDownIndex = RIGHT_HAND_DROPDOWN_INDEX;
                    break;
                default:
                    // Any handedness other than left or right is shown as right.
                    dropDownIndex = RIGHT_HAND_DROPDOWN_INDEX;
                    break;
            }

            HandTypeDropdown.UpdateTitleContent(dropDownIndex);
        }

        private FloatUtilities.System MeasurementItem_CurrentUnitsSystem()
        {
            // Depends on Initialize having stored _actions.
            return _actions.GetCurrentUnitsSystem.Invoke();
        }

        #region Header
        public void InitializeHeader(MeasurementGUIActions guiActions)
        {
            for (int i = 0; i < _header.HeaderProfile.HeaderTabs.Count; i++)
            {
                // A fresh copy for each iteration gives each closure its own tab index. Capturing
                // i directly would make every tab report the loop's final value, for example 3
                // with three tabs.
                int index = i;
                _header.HeaderProfile.HeaderTabs[i].TabAction = delegate
                {
                    guiActions.ChangeMeasurementMode?.Invoke(index);
                };
            }
            // Runs after the tab actions are assigned, so the header sees them.
            _header.Initialize();
        }

        public void SetHeaderDefaultTab(int i)
        {
            _header.SetTabSelected(i, true);
        }

        public void UpdateHeaderLocaIDs()
        {
            _header.UpdateHeader();
        }

        public void EnableHeader(bool value)
        {
            _header.MakeHeaderInteractable(value);
        }
        #endregion

        public void UpdateMeasurements(MeasurementUpdateArgs args)
        {
            if (_isNotSupported)
                return;
            _currentContent = args.Measurements;
            var currentContentAsObjectList = _currentContent.ToObjectList();

            // Update Scrollable List
            _measurementScrollableList.UpdateListItems(currentContentAsObjectList, _currentContentIndex, _currentContent.Count);
        }

        /// <summary>
        /// Updates the active state of the global active toggle.
        /// </summary>
        public void SetMeasurementActiveStateToToggle(bool value)
        {
            _toggle.SetToggledState(value);
        }

        public void UpdateUnitsSystem(FloatUtilities.System system)
        {
            int count = _currentContent.Count;
            int topIndex = _currentContentIndex;

            // Rows fetch the unit system through the container callback, so re-pushing the cached
            // content at the current top index redraws them in the new units.
            _measurementScrollableList.UpdateListItems(_currentContent.ToObjectList(), _currentContentIndex, _currentContent.Count);
        }

        #region ListItemActions
        private void ListVerticalScroll(object sender, VerticalScrollUpdateIDEventArgs args)
        {
            if (_isNotSupported)
                return;

            int newTopElementID = args.NewTopID;

            int itemCount = _measurementScrollableList.TargetItemCount;
            int contentSizeCount = _currentContent.Count;

            // Keeps the full content count, so only the visible window moves.
            _measurementScrollableList.UpdateListItems(_currentContent.ToObjectList(), newTopElementID, contentSizeCount);
        }

        private void MeasurementItem_DeletedMeasurement(DistanceMeasurement measurement)
        {
            if (_isNotSupported)
                return;

            _actions.DeleteMeasurement?.Invoke(measurement);
        }

        private void ActiveToggleChanged(bool value)
        {
            _actions.ToggleCanMeasure?.Invoke(value);
        }
        #endregion
    }
}
