/*
 * A toggle that does not flip itself. Toggle reports the opposite of the stored state to the
 * handler given in Initialize. The shown state changes only when SetValue is called, which updates
 * the stored flag, the interactable's toggled state and the optional checkmark.
 */
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.UI;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.GlobalGUI.Toggles
{
    public class CheckmarkToggle : CalriNiaGUIElement
    {
        [SerializeField]
        [Tooltip("Optional checkmark image object to set active/inactive")]
        private GameObject _checkmark;
        [SerializeField]
        private Interactable _interactable;
        [SerializeField]
        [FormerlySerializedAs("isToggled")]
        private bool _isToggled;

        private event EventHandler<bool> _onToggled;

        public override void OnDestroy()
        {
            // On destroy, the handler reference and every click listener on the interactable are
            // dropped before the base cleanup runs.
            _onToggled = null;
            _interactable.OnClick.RemoveAllListeners();
            base.OnDestroy();
        }

        public void SetValue(bool on)
        {
            _isToggled = on;
            _interactable.IsToggled = on;
            if (_checkmark != null)
            {
                _checkmark.SetActive(on);
            }
        }

        public void Initialize(EventHandler<bool> onToggled)
        {
            // Assigning replaces any earlier handler rather than adding to it.
            _onToggled = onToggled;
        }

        public void Toggle()
        {
            // The stored state is not changed here, so two calls without a SetValue in between
            // report the same value twice.
            _onToggled?.Invoke(this, !_isToggled);
        }
    }
}
