/*
 * Wraps a CircularToggle and hides the whole object whenever there are fewer than two options to
 * cycle through. It keeps its own copies of the option arrays and a flag for which kind was last
 * passed, so SetActive can combine a show request with that option count. Selection and enabling
 * are passed straight through to the inner toggle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.GlobalGUI.Toggles
{
    public class LabeledCircularToggle : CalriNiaGUIElement
    {
        [SerializeField]
        private CircularToggle _circularToggle;

        private LocalizedString[] _locaIds;
        private string[] _nonLocaIds;
        private bool _localized;

        /// <summary>
        /// Falls back to the first CircularToggle among the children, inactive ones included, when
        /// none is assigned.
        /// </summary>
        private void Awake()
        {
            // Try to grab the circular manually
            if (_circularToggle is null)
            {
                _circularToggle = GetComponentInChildren<CircularToggle>(true);
            }
        }

        public void Initialize(IEnumerable<LocalizedString> locaIds, EventHandler<int> callback, bool localize = true)
        {
            _locaIds = locaIds.ToArray();
            // Marked localized regardless of the localize argument, which only reaches the inner
            // toggle.
            _localized = true;

            bool activeFlag = (_locaIds.Length > 1);

            gameObject.SetActive(activeFlag);

            _circularToggle.Initialize(_locaIds, callback, localize);
        }

        public void IntializeWithoutLoca(IEnumerable<string> nonLocaIds, EventHandler<int> callback)
        {
            _localized = false;
            _nonLocaIds = nonLocaIds.ToArray();

            bool activeFlag = (_nonLocaIds.Length > 1);

            gameObject.SetActive(activeFlag);

            _circularToggle.IntializeWithoutLoca(_nonLocaIds, callback);
        }

        /// <summary>
        /// Needs an earlier Initialize call, as the matching array is read; e.g. active true with
        /// one option still hides the object.
        /// </summary>
        public void SetActive(bool active)
        {
            if (_localized)
            {
                gameObject.SetActive(active && _locaIds.Length > 1);
            }
            else
            {
                gameObject.SetActive(active && _nonLocaIds.Length > 1);
            }
        }

        public int SelectedValue
        {
            get => _circularToggle.SelectedValue;
            set => _circularToggle.SelectedValue = value;
        }

        public void SetEnabled()
        {
            _circularToggle.SetEnabled();
        }

        public void SetDisabled()
        {
            _circularToggle.SetDisabled();
        }

        public void SetEnabledState(bool isEnabled)
        {
            if (isEnabled)
            {
                SetEnabled();
            }
            else
            {
                SetDisabled();
            }
        }
    }
}
