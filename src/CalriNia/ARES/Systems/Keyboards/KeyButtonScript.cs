/*
 * Drives one key of an on-screen keyboard. InitKey must run before the key is used: it stores the
 * KeyboardManager, caches the Interactable and CalriNiaAction components, hooks up the click and
 * copies the manager's current shift state. The manager then sets the shift and alternate-symbol
 * modes through SetShiftState and ShowAdditionalValue, which change how the label looks. A click
 * reaches PressButton, which turns the key type and the shown label into a call on the manager.
 */
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.ARES.GlobalGUI.VirtualKeyboard;
using Microsoft.MixedReality.Toolkit.UI;
using System.IO;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.Keyboards
{
    public class KeyButtonScript : MonoBehaviour
    {
        public KeyType keyType;
        public Vector2 keySize;
        public string keyValue;
        public string keyAdditionalValue;
        public TextMeshProUGUI targetTextKey;

        private UnityEngine.EventSystems.EventTrigger _trigger;
        private Interactable _button;
        private CalriNiaAction _actionButton;

        private bool _isShifted;
        private bool _isShowAdditionalValue;
        private KeyboardManager _manager;

        private void OnEnable()
        {
            // Before InitKey there is no manager, so the label is left as it is. After InitKey,
            // re-enabling resets the label to the primary value, even if an additional symbol was
            // showing.
            if (_manager == null) return;
            targetTextKey.text = keyValue;
        }

        public void InitKey(KeyboardManager manager)
        {
            _manager = manager;
            _button = GetComponent<Interactable>();
            _actionButton = GetComponent<CalriNiaAction>();

            // Removing before adding keeps repeated InitKey calls from registering PressButton
            // more than once.
            _button.OnClick?.RemoveListener(PressButton);
            _button.OnClick?.AddListener(PressButton);

            targetTextKey.text = keyValue;
            _isShifted = _manager.IsShifted;
        }

        public void SetShiftState(bool isShifted)
        {
            _isShifted = isShifted;

            // Only the font style changes and the stored text keeps its case. PressButton applies
            // the case when it sends the value.
            targetTextKey.fontStyle = isShifted ? FontStyles.UpperCase : FontStyles.LowerCase;
        }

        public void ShowAdditionalValue(bool isShowAdditionalValue)
        {
            _isShowAdditionalValue = isShowAdditionalValue;

            if (keyType == KeyType.Shift)
            {
                // The Shift key is disabled while the additional symbols are shown.
                _actionButton.SetEnable(!_isShowAdditionalValue);
            }

            if ((keyType == KeyType.Character) || (keyType == KeyType.AdditionalSymbols))
            {
                // Keys with no alternate value keep their primary label in both modes.
                if (string.IsNullOrEmpty(keyAdditionalValue))
                {
                    targetTextKey.text = keyValue;
                    return;
                }

                targetTextKey.text = _isShowAdditionalValue ? keyAdditionalValue : keyValue;
            }
        }

        public void CheckContainInvalidChars()
        {
            if (keyType == KeyType.Enter) return;

            // Splitting on each character that is not allowed in file names and joining the pieces
            // strips those characters out. For example, the value "/" becomes "", no longer
            // matches, and the key is hidden, while "a" stays visible. Enter keys are exempt from
            // this check.
            string cleanKey = string.Join("", keyValue.Split(Path.GetInvalidFileNameChars()));
            gameObject.SetActive(keyValue.Equals(cleanKey));
        }

        public void PressButton()
        {
            // The shown label is what gets sent, so in additional-symbol mode the alternate value
            // is typed.
            string pressValue = targetTextKey.text;

            switch (keyType)
            {
                case KeyType.Character:
                    // The case comes from the shift flag: for example, the label "a" is sent as
                    // "A" while shifted.
                    _manager.PressKey(_isShifted ? pressValue.ToUpper() : pressValue.ToLower());
                    break;

                case KeyType.Backspace:
                    // Named keys send fixed token strings rather than a character.
                    _manager.PressKey("Backspace");
                    break;

                case KeyType.Enter:
                    _manager.PressKey("Enter");
                    break;

                case KeyType.Space:
                    _manager.PressKey("Space");
                    break;

                case KeyType.Shift:
                    _manager.PressShift();
                    break;

                case KeyType.AdditionalSymbols:
                    _manager.ShowAdditionalKeys();
                    break;

                case KeyType.Emoji:
                    break;
                default:
                    break;
            }
        }

        private void UpdateText()
        {
            targetTextKey.text = keyValue;
        }
    }
}
