/*
 * Drives one row of a context menu from an IContextMenuOption. Initialize copies the option's
 * icon, text, enabled flag and current on/off state onto the row element. It subscribes to the
 * row's StateChanged only when the option is active. A state change passes the new value to the
 * option and then raises OptionSelected. Bind and Unbind add and remove that same subscription
 * based on the flag Initialize sets, so Bind before Initialize does nothing.
 */
using System;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.ContextOption
{
    /// Controller Element used to display each option in the context menu
    [Obsolete]public class ContextOptionItemController : IUlinkController
    {
        private readonly SimpleRowItemElement _element;
        private IContextMenuOption _option;
        private bool _isRegistered;

        /// <summary>
        /// Raised after the option has been given the new state, so listeners see the option
        /// already updated.
        /// </summary>
        public event Action OptionSelected;
        public bool RuntimeOnly { get; }

        public ContextOptionItemController(SimpleRowItemElement root)
        {
            _element = root;
        }

        public void OnSerialize(VisualElement element)
        {
        }

        public void Bind()
        {
            if (_isRegistered)
            {
                _element.StateChanged += OnStateChanged;
            }
        }

        public void Unbind()
        {
            if (_isRegistered)
            {
                _element.StateChanged -= OnStateChanged;
            }
        }

        public void Initialize(IContextMenuOption contextOption)
        {
            _option = contextOption;
            _element.IsOn = contextOption.GetCurrentState();
            if (contextOption.Icon is not null)
            {
                _element.SetIcon(contextOption.Icon);
            }

            // A localized label takes precedence; plain Text is used only when LocalizedText is
            // null.
            if (contextOption.LocalizedText is not null)
            {
                _element.SetLabel(contextOption.LocalizedText);
            }
            else
            {
                _element.SetText(contextOption.Text);
            }

            // Inactive options are disabled and never subscribe, so Bind and Unbind leave them
            // untouched.
            if (!contextOption.IsActive)
            {
                _element.SetEnabled(false);
                _isRegistered = false;
            }
            else
            {
                _element.focusable = true;
                _element.StateChanged += OnStateChanged;
                _isRegistered = true;
            }

            _element.IsOn = contextOption.GetCurrentState();
            if (_element.IsOn)
            {
                _element.AddClass(Style_ItemList.Active);
            }
            else
            {
                _element.RemoveClass(Style_ItemList.Active);
            }
        }

        private void OnStateChanged(bool state)
        {
            _option?.ActivateOption(state);
            OptionSelected?.Invoke();
        }
    }
}
