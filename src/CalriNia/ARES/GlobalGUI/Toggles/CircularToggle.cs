/*
 * Cycles through a list of options with previous and next buttons and shows the current one in a
 * TextMeshPro label, either as a localized string or as plain text. Two RotationalLists are held,
 * one per mode, and _localize picks which one the buttons step, SelectedValue reads and UpdateText
 * shows. Each press moves that list's Index with wraparound, refreshes the label and passes the
 * new index to the callback given at initialization. Replacing a list keeps the current index only
 * when the new list has the same length.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

namespace CalriNia.ARES.GlobalGUI.Toggles
{
    public class CircularToggle : CalriNiaGUIElement
    {
        #region inspector fields

        [Header("Settings")]
        [SerializeField]
        [Tooltip(
            "If enabled treats the passed LocaIDs as LocalizationIDs in order to obtain display text.\n" +
            "If disabled directly uses their value as display text.")]
        private bool _localize = true;

        #endregion inspector fields

        #region debugging fields

        [Header("Debugging")]
        [SerializeField]
        [Tooltip(
            "The currently assigned localization IDs according to the available options.\n" +
            "Gets filled on runtime")]
        private RotationalList<LocalizedString> _locaIDs = new RotationalList<LocalizedString>(0);

        private RotationalList<string> _nonLocaIDs = new RotationalList<string>(0);

        #endregion debugging fields

        #region referenceFields

        [Header("References")]
        [SerializeField]
        [Tooltip(
            "Reference to the display text of the current value of this toggle")]
        private TextMeshProUGUI _text;

        [SerializeField]
        [Tooltip(
            "Reference to the previous button")]
        private Interactable _previousButton;

        [SerializeField]
        [Tooltip(
            "Reference to the next button")]
        private Interactable _nextButton;

        #endregion referenceFields

        private LocalizedString _textLocaComponent;

        public RotationalList<LocalizedString> LocaIDs
        {
            get => _locaIDs;
            set => ChangeLocalization(value);
        }

        public RotationalList<string> NonLocaIDs
        {
            get => _nonLocaIDs;
            set => ChangeNonLocalizedStrings(value);
        }

        public bool Localize
        {
            get => _localize;
            // Keeps a LocalizeStringEvent on the label only while localizing, then re-applies the
            // current list of the new mode so the label matches it.
            set
            {
                _localize = value;

                LocalizeStringEvent localizedText = _text.GetComponent<LocalizeStringEvent>();

                // Unity's Destroy takes effect at the end of the frame, so the component stays
                // attached for the rest of this call.
                if (!_localize && localizedText != null)
                {
                    //Destroy localized text component too
                    Destroy(_text.GetComponent<LocalizeStringEvent>());
                }

                if (_localize && localizedText == null)
                {
                    _text.gameObject.AddComponent<LocalizeStringEvent>();
                }

                if (_localize)
                {
                    ChangeLocalization(_locaIDs);
                }
                else
                {
                    ChangeNonLocalizedStrings(_nonLocaIDs);
                }
            }
        }

        /// <summary>
        /// Index of whichever list the current mode uses; the other list's index is left as is.
        /// </summary>
        public int SelectedValue
        {
            get => _localize
                ? _locaIDs.Index
                : _nonLocaIDs.Index;

            set => SetCurrentlySelectedId(value);
        }

        private event System.EventHandler<int> OnValueChanged;

        /// <summary>
        /// LocaIDs is set before Localize, so the first UpdateText runs under the old mode and the
        /// Localize setter then repeats it under the requested one; the callback replaces any
        /// earlier one.
        /// </summary>
        public void Initialize(IEnumerable<LocalizedString> locaIds, System.EventHandler<int> callback, bool localize = true)
        {
            LocaIDs = new RotationalList<LocalizedString>(locaIds);
            Localize = localize;

            OnValueChanged = callback;
        }

        /// <summary>
        /// Does not touch _localize, so these strings are stepped and shown only while Localize is
        /// already false.
        /// </summary>
        public void IntializeWithoutLoca(IEnumerable<string> nonLocaStrings, System.EventHandler<int> callback)
        {
            NonLocaIDs = new RotationalList<string>(nonLocaStrings);
            OnValueChanged = callback;
        }

        /// <summary>
        /// Stepping back from index 0 wraps to the last entry, e.g. with 3 options 0 becomes 2.
        /// </summary>
        public void PreviousButtonClicked()
        {
            if (_localize)
            {
                _locaIDs--;
                UpdateText();
                OnValueChanged?.Invoke(this, _locaIDs.Index);
            }
            else
            {
                _nonLocaIDs--;
                UpdateText();
                OnValueChanged?.Invoke(this, _nonLocaIDs.Index);
            }
        }

        public void SetEnabled()
        {
            _previousButton.IsEnabled = true;
            _nextButton.IsEnabled = true;
            UpdateVisuals();
        }

        public void SetDisabled()
        {
            _previousButton.IsEnabled = false;
            _nextButton.IsEnabled = false;
            UpdateVisuals();
        }

        /// <summary>
        /// Stepping forward from the last entry wraps to 0, e.g. with 3 options 2 becomes 0; the
        /// callback gets the index, not the text.
        /// </summary>
        public void NextButtonClicked()
        {
            if (_localize)
            {
                _locaIDs++;
                UpdateText();
                OnValueChanged?.Invoke(this, _locaIDs.Index);
            }
            else
            {
                _nonLocaIDs++;
                UpdateText();
                OnValueChanged?.Invoke(this, _nonLocaIDs.Index);
            }
        }

        /// <summary>
        /// Needs a LocalizeStringEvent on _text when localizing, since its StringReference is read
        /// on first use and cached.
        /// </summary>
        private void UpdateText()
        {
            if (_textLocaComponent == null && _localize)
            {
                _textLocaComponent = _text.GetComponent<LocalizeStringEvent>().StringReference;
            }

            if (_text == null || !_text)
            {
                Debug.LogError("_text not referenced!", this);
                return;
            }

            // Returns only when both lists are empty; if either is filled, the list of the current
            // mode is still read.
            if (_locaIDs.Count == 0 && _nonLocaIDs.Count == 0)
            {
                Debug.Log("_locaIDs array not set", this);
                return;
            }

            if (_localize)
            {
                AddLocaIDToLocalizedContent(_text.gameObject, _locaIDs.CurrentValue);
            }
            else
            {
                _text.text = _nonLocaIDs.CurrentValue;
            }
        }

        private void UpdateVisuals()
        {
        }

        /// <summary>
        /// Null or empty input leaves the current list untouched. Example: 4 options at index 2,
        /// new 4 options keeps index 2, new 3 options resets it to 0.
        /// </summary>
        private void ChangeLocalization(IReadOnlyCollection<LocalizedString> locaIDs)
        {
            if (locaIDs == null || locaIDs.Count == 0)
            {
                return;
            }

            int index = _locaIDs.Index;

            if (_locaIDs.Count != locaIDs.Count)
            {
                index = 0;
            }

            _locaIDs = new RotationalList<LocalizedString>(locaIDs, index);

            UpdateText();
        }

        /// <summary>
        /// Same rule as ChangeLocalization for plain strings; the input sequence is enumerated
        /// several times.
        /// </summary>
        private void ChangeNonLocalizedStrings(IEnumerable<string> nonLocaIds)
        {
            if (nonLocaIds == null || nonLocaIds.Count() == 0)
            {
                return;
            }

            int index = _nonLocaIDs.Index;

            if (_nonLocaIDs.Count != nonLocaIds.Count())
            {
                index = 0;
            }

            _nonLocaIDs = new RotationalList<string>(nonLocaIds, index);

            UpdateText();
        }

        /// <summary>
        /// An id past the end only logs a warning; the index is still assigned and UpdateText reads
        /// CurrentValue at it.
        /// </summary>
        private void SetCurrentlySelectedId(int id)
        {
            if (_localize)
            {
                if (id >= _locaIDs.Count)
                {
                    Debug.LogWarning("Value is bigger then Localization array");
                }

                _locaIDs.Index = id;
                UpdateText();
            }
            else
            {
                if (id >= _nonLocaIDs.Count)
                {
                    Debug.LogWarning("Value is bigger then Localization array");
                }

                _nonLocaIDs.Index = id;
                UpdateText();
            }
        }

        public override void OnDestroy()
        {
            // Drops the callback before base cleanup so this object no longer references the
            // caller's handler.
            OnValueChanged = null;
            base.OnDestroy();
        }
    }
}
