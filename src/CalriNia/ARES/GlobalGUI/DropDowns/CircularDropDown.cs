/*
 * Extends the regular dropdown so one control can step through several item sets. The previous and
 * next buttons rotate a list of DropDownContainer entries, and each step reloads that set's items,
 * its callback list and its last selected index. _regularDropDownList, _circularDropDownCallbacks
 * and _dropDownTitleIndexes are parallel lists, all indexed by the rotational list's Index. For
 * that reason, InitializeDropDownItems with the two lists must run before any button click or
 * selection.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.Toggles;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    public class CircularDropDown : RegularDropDown
    {
        #region Fields

        [SerializeField]
        private Interactable _previousButton;

        [SerializeField]
        private Interactable _nextButton;

        [SerializeField]
        private List<int> _dropDownTitleIndexes;

        [SerializeField]
        private List<List<Action>> _circularDropDownCallbacks;

        [SerializeField]
        private RotationalList<DropDownContainer> _regularDropDownList;

        #endregion

        #region Properties
        
        /// <summary>
        /// Gets the callback list.
        /// </summary>
        public List<List<Action>> CircularDropDownCallbacks { get => _circularDropDownCallbacks; set => _circularDropDownCallbacks = value; }

        
        /// <summary>
        /// Gets the dropdown list to be rotated.
        /// </summary>
        public RotationalList<DropDownContainer> RegularDropDownList { get => _regularDropDownList; set => _regularDropDownList = value; }

        #endregion

        #region PublicMethods

        /// <summary>
        /// Invoked when a dropdown item is selected.
        /// </summary>
        public override void ElementSelected(object sender, int selectedIndex)
        {
            // Calls the base class implementation.
            base.ElementSelected(sender, selectedIndex);
            // Remembers the choice for each set. If the user picks item 2 while Index is 0, entry
            // 0 becomes 2, and coming back to Index 0 later passes 2 as the title index.
            _dropDownTitleIndexes[_regularDropDownList.Index] = selectedIndex;
        }

        /// <summary>
        /// Invoked when the previous interactable is clicked.
        /// </summary>
        public void PreviousButtonClicked()
        {
            // The decrement operator moves the rotational list's position, and Index and
            // CurrentValue are read after it, so all three lookups refer to the new set.
            _regularDropDownList--;
            Debug.Log("Current Dropdown Index: " + _regularDropDownList.Index);
            UpdateCircularDropDownItems(_regularDropDownList.CurrentValue.DropDownItems, 
                _circularDropDownCallbacks[_regularDropDownList.Index],
                _dropDownTitleIndexes[_regularDropDownList.Index]);
        }

        /// <summary>
        ///  Invoked when the next interactable is clicked.
        /// </summary>
        public void NextButtonClicked()
        {
            _regularDropDownList++;
            Debug.Log("Current Dropdown Index: " + _regularDropDownList.Index);
            UpdateCircularDropDownItems(_regularDropDownList.CurrentValue.DropDownItems, 
                _circularDropDownCallbacks[_regularDropDownList.Index],
                _dropDownTitleIndexes[_regularDropDownList.Index]);
        }

        /// <summary>
        /// Initializes the callbacks and the dropdown values.
        /// </summary>
        public void InitializeDropDownItems(List<DropDownContainer> dropdowns, List<List<Action>> callbacks)
        {
            // Starts at position 0. dropdowns must hold at least one entry, and callbacks must
            // hold at least as many lists as dropdowns, because entries in both are read by the
            // same index.
            _regularDropDownList = new RotationalList<DropDownContainer>(dropdowns, 0);
            _circularDropDownCallbacks = callbacks;

            for (int i = 0; i < _regularDropDownList.Count; i++)
            {
                // Adds one zero per set, so each set opens with its first item as the title.
                _dropDownTitleIndexes.Add(0);
            }
            
            // Loads the first set through the three-argument overload.
            InitializeDropDownItems(_regularDropDownList[0].DropDownItems, _circularDropDownCallbacks[0], 0);
        }

        public void UpdateCircularDropDownItems(List<DropDownItemContainer> items, List<Action> callbacks, int titleIndex)
        {
            InitializeDropDownItems(items, callbacks, titleIndex);
        }

        #endregion
    }
}
