/*
 * Cycles through a list of labeled options with previous and next buttons, wrapping at both ends.
 * Each press moves the counter, wraps it back into range, shows the option's localized text and
 * invokes ValueChanged with the option's UniqueID rather than its position. SetToggleData applies
 * a counter set from outside and refreshes the text without raising ValueChanged.
 */
using System;
using System.Collections.Generic;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization;

namespace CalriNia.ARES.GlobalGUI.Toggles
{
    public class ARESCircularToggle : MonoBehaviour
    {
        [SerializeField] private List<ToggleBinderData> _toggleDataList = new List<ToggleBinderData>();
        [Header("Toggle Parameter")]
        [SerializeField] private LocalizeStringEvent _toggleText;

        /// <summary>
        /// Receives the UniqueID of the newly selected option, not its list index.
        /// </summary>
        public Action<int> ValueChanged;
        private CircularToggle target;
        private List<IBinding> bindingList;
        private Binding valueBinding;
        private IDataContext dataContext;

        private int _currentSelectedToggleCounter;
        /// <summary>
        /// The setter does not wrap the value; calling SetToggleData afterwards brings it into
        /// range and updates the text.
        /// </summary>
        public int CurrentSelectedToggleCounter { get => _currentSelectedToggleCounter; set => _currentSelectedToggleCounter = value; }

        public void SetToggleData()
        {
            ClampCounterValue();

            UpdateText();
        }

        void UpdateText()
        {
            //before updating the text, check if the translations are there, if not, then localize will always throw an exception, even though encasulated in a try-catch block;
            if (_toggleDataList[_currentSelectedToggleCounter] != null)
            {
                // Setting StringReference and then calling RefreshString updates the displayed
                // text to the selected option's localized string.
                _toggleText.StringReference = _toggleDataList[_currentSelectedToggleCounter].LocalIds;
                _toggleText.RefreshString();
            }
        }

        private void OnValueChanged()
        {
            ValueChanged?.Invoke(_toggleDataList[_currentSelectedToggleCounter].UniqueID);
        }

        public void PreviousButtonClicked()
        {
            _currentSelectedToggleCounter--;
            ClampCounterValue();
            UpdateText();
            OnValueChanged();
        }

        public void NextButtonClicked()
        {
            _currentSelectedToggleCounter++;
            ClampCounterValue();
            UpdateText();
            OnValueChanged();
        }

        /// <summary>
        /// Wraps by one step only: -1 becomes Count - 1 and Count becomes 0. With 3 options, going
        /// back from 0 gives 2.
        /// </summary>
        private void ClampCounterValue()
        {
            if (_currentSelectedToggleCounter < 0)
            {
                _currentSelectedToggleCounter = _toggleDataList.Count - 1;
            }

            if (_currentSelectedToggleCounter >= _toggleDataList.Count)
            {
                _currentSelectedToggleCounter = 0;
            }
        }
    }

    [Serializable]
    public class ToggleBinderData
    {
        /// <summary>
        /// The value reported through ValueChanged when this option is selected.
        /// </summary>
        public int UniqueID;
        public LocalizedString LocalIds;
    }
}
