/*
 * Two-state button whose label comes from a two-entry array, entry 0 for off and 1 for on, shown
 * either as plain text or as the entry key of a LocalizeStringEvent on the label. A click flips
 * the value, refreshes the label and the Interactable's toggled look, then raises
 * ValueChangedEvent. Setting SelectedValue does the same refresh without raising the event.
 */
using System;
using System.Linq;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;

namespace CalriNia.ARES.GlobalGUI.Toggles
{
    public class Toggle : CalriNiaGUIElement
    {
        #region inspector fields

        [Header("Settings")]
        [SerializeField]
        [Tooltip(
            "If enabled treats the passed LocaIDs as LocalizationIDs in order to obtain display text.\n" +
            "If disabled directly uses their value as display text.")]
        private bool _localize = true;

        #endregion inspector fields

        #region referenceFields

        [Header("References")]
        [Tooltip(
            "Reference to the display text of the current value of this toggle")]
        [SerializeField]
        private TextMeshProUGUI _text;

        [Tooltip(
            "The Interactable component of the Toggle")]
        [SerializeField]
        private Interactable _interactable;

        #endregion referenceFields

        private string[] _locaIDs;
        private bool _currentValue;

        public bool Localize
        {
            get => _localize;
            set
            {
                _localize = value;
                ChangeLocalization(_locaIDs);
            }
        }

        public string[] LocaIDs
        {
            get => _locaIDs;
            set => ChangeLocalization(value);
        }

        public bool SelectedValue
        {
            get => _currentValue;
            set => SetValue(value);
        }

        public event EventHandler<bool> ValueChangedEvent;

        /// <summary>
        /// Uses Unity's bool check on the component and falls back to an Interactable on the same
        /// object.
        /// </summary>
        private void Awake()
        {
            if (!_interactable)
            {
                _interactable = GetComponent<Interactable>();
            }
        }

        /// <summary>
        /// Assigning the event from inside the class replaces any handler added before.
        /// </summary>
        public void Initialize(string[] locaIds, EventHandler<bool> valueChangedHandler)
        {
            LocaIDs = locaIds;
            ValueChangedEvent = valueChangedHandler;
        }

        public void ButtonClicked()
        {
            _currentValue = !_currentValue;

            UpdateText();
            UpdateVisuals();

            ValueChangedEvent?.Invoke(this, _currentValue);
        }

        /// <summary>
        /// Example: with labels {a, b} and the value on, entry b is used.
        /// </summary>
        private void UpdateText()
        {
            if (_locaIDs == null)
            {
                Debug.LogError("LocaID array not set");
                return;
            }

            // Not localizing, the label is the text itself. Otherwise it is the entry the text's
            // localized string looks up.
            if (!Localize)
            {
                _text.text = _locaIDs[_currentValue ? 1 : 0];
            }
            else
            {
                _text.GetComponent<LocalizeStringEvent>().SetEntry(_locaIDs[_currentValue ? 1 : 0]);
            }
        }

        /// <summary>
        /// True disables the button, so the parameter is inverted into IsEnabled.
        /// </summary>
        public void SetDisabled(bool disabled)
        {
            _interactable.IsEnabled = !disabled;
        }

        private void UpdateVisuals()
        {
            _interactable.IsToggled = _currentValue;
        }

        /// <summary>
        /// Anything but exactly two entries is ignored and the previous labels stay; the array is
        /// copied, so later edits to the caller's array don't show up.
        /// </summary>
        private void ChangeLocalization(string[] locaIDs)
        {
            if (locaIDs == null || locaIDs.Length != 2)
            {
                return;
            }

            _locaIDs = locaIDs.ToArray();

            UpdateText();
        }

        /// <summary>
        /// No ValueChangedEvent is raised here, so code setting the value is not notified of its
        /// own change.
        /// </summary>
        private void SetValue(bool value)
        {
            _currentValue = value;
            UpdateText();
            UpdateVisuals();
        }

        public override void OnDestroy()
        {
            // Clears subscribers before base cleanup.
            ValueChangedEvent = null;
            base.OnDestroy();
        }
    }
}
