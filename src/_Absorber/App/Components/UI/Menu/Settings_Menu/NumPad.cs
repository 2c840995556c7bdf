/*
 * On-screen number pad that targets whichever InputField was last selected. Selecting a field
 * records it, moves the caret to the end and shows the pad. Key buttons feed synthesized keyboard
 * events into that field, and closing deactivates it, clears the selection and hides the pad. The
 * key, backspace and close handlers do nothing until a field has been selected again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _Absorber.App.Components.UI.Menu.Settings_Menu
{
    public class NumPad : MonoBehaviour
    {
        [SerializeField] private GameObject padContainer;

        private InputField inputField;

        public void OnInputSelected(BaseEventData data)
        {
            // Expects the selected object to carry an InputField component.
            inputField = data.selectedObject.GetComponent<InputField>();
            // Puts the caret after the last character so keys append; with text "12" the caret
            // goes to 2.
            inputField.caretPosition = inputField.text.Length;
            padContainer.SetActive(true);
        }

        public void OnCloseClicked()
        {
            if (inputField == null) return;
            inputField.DeactivateInputField();
            EventSystem.current.SetSelectedGameObject(null);
            inputField = null;
            padContainer.SetActive(false);
        }

        public void OnValueClicked(string value)
        {
            if (inputField == null) return;
            // Event.KeyboardEvent parses the string as a key description, so value must be a key
            // name Unity accepts, such as "1".
            inputField.ProcessEvent(Event.KeyboardEvent(value));
            inputField.ForceLabelUpdate();
        }

        public void OnBackSpaceClicked()
        {
            if (inputField == null) return;
            inputField.ProcessEvent(Event.KeyboardEvent("backspace"));
            inputField.ForceLabelUpdate();
        }
    }
}
