using Microsoft.MixedReality.Toolkit.UI;
using System;
using UnityEngine;

namespace UtilityBox.MixedReality
{
    /// <summary>
    /// Special toggle group that's split in multiple toggle buttons, when one button is turned on the others are turned off
    /// </summary>
    public class SelectOneToggleFromMany : MonoBehaviour
    {
        [SerializeField] private Interactable[] _interactableButtons;
        [SerializeField] private int _defaultSelectedButtonIndex;
        
        public Action<Interactable, int> OnToggleChangedEvent;//on click
        private Interactable _selectedButton;

        /// <summary>
        /// Subscribes every button on each call, so call it once. selectedToggleIndex must be a
        /// valid index into _interactableButtons.
        /// </summary>
        public void Initialize(int selectedToggleIndex, bool invokeOnClickEvent = true)
        {
            _interactableButtons.AddOnClickAction(Interactables_OnToggleButtonClick);
            SetToToggleState(selectedToggleIndex);

            if (invokeOnClickEvent)
            {
                var defaultInteractable = _interactableButtons[selectedToggleIndex];
                OnToggleChangedEvent?.Invoke(defaultInteractable, selectedToggleIndex);
            }
        }

        void Interactables_OnToggleButtonClick(Interactable clickedButton)
        {
            var selectButtonIndex = _interactableButtons.IndexOf(clickedButton);
            // A click that leaves the button untoggled reports the default index.
            selectButtonIndex = clickedButton.IsToggled == false ? _defaultSelectedButtonIndex : selectButtonIndex;//safe-guide: if original selected toggle button is selected again, then reset back to the default button (user cannot not select the toggle button)

            SelectButton(selectButtonIndex);
            OnToggleChangedEvent?.Invoke(_selectedButton, selectButtonIndex);
        }

        void SelectButton(int buttonIndex)
        {
            _selectedButton = _interactableButtons[buttonIndex];
            ToggleOnSingleButtonFromGroup(_selectedButton);
        }

        /// <summary>
        /// Every other button takes the opposite of the selected button's state. If the selected
        /// button is off, the group falls back to the default index instead.
        /// </summary>
        void ToggleOnSingleButtonFromGroup(Interactable selectedButton)
        {
            int count = _interactableButtons.Length;
            for (int i = 0; i < count; i++)
            {
                var button = _interactableButtons[i];
                
                if (button == selectedButton)
                {
                    if (button.IsToggled == false)
                    {
                        //safe-guard: if selected button was previously toggled off (manually clicked the toggle button) then set back to default toggle state
                        SetToToggleState(_defaultSelectedButtonIndex);
                        // Returning here leaves the other buttons as SetToToggleState set them.
                        return;
                    }
                }
                else
                {
                    button.IsToggled = !selectedButton.IsToggled;
                }
            }
        }

        /// <summary>
        /// Turns on only the button at this index. An out-of-range index turns every button off.
        /// </summary>
        public void SetToToggleState(int defaultSelectedButtonIndex)
        {
            int count = _interactableButtons.Length;
            for (int i = 0; i < count; i++)
            {
                var button = _interactableButtons[i];
                bool isToggled = i == defaultSelectedButtonIndex;
                button.IsToggled = isToggled;
            }
        }
    }
}
