/*
 * Keeps the first text of a Doozy tooltip in step with an on/off state, showing stateOnText or
 * stateOffText. The state starts from the toggle, follows its value changes and can also be set
 * directly, and each change through SetState raises StateChanged.
 */
using _Absorber.Core.Extensions.Logging;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Triggers;
using System;
using UnityEngine;

namespace _Absorber.App.Utility.UI
{
    [DisallowMultipleComponent]
    public class TooltipHandler : MonoBehaviour
    {
        [SerializeField] private UITooltipTrigger tooltip;

        [SerializeField] private UIToggle toggle;

        [SerializeField] private bool hideOnPointerClick = true;

        private bool _currentState;

        public event Action<bool> StateChanged;

        private bool currentState
        {
            get => _currentState;
            set
            {
                // Every assignment rewrites the tooltip text, so SetState and Awake always refresh
                // it.
                _currentState = value;
                UpdateTooltipText();
            }
        }

        [SerializeField]
        private string stateOnText;

        [SerializeField]
        private string stateOffText;

        private void Awake()
        {
            currentState = toggle.isOn;
            tooltip.HideOnPointerClick = hideOnPointerClick;

            UpdateTooltipText();
            // Toggle changes go through SetState, so they also raise StateChanged.
            toggle.OnValueChangedCallback.AddListener(OnToggleChanged);
        }

        public void SetState(bool state)
        {
            currentState = state;
            StateChanged?.Invoke(state);
        }

        public void ToggleState()
        {
            SetState(!currentState);
        }

        private void OnToggleChanged(bool value)
        {
            SetState(value);
        }

        private void UpdateTooltipText()
        {
            // Only slot 0 is written, so Texts must already hold at least one entry.
            tooltip.Texts[0] = currentState ? stateOnText : stateOffText;
        }
    }
}
