/*
 * Drives a virtual keyboard whose keys are child KeyButtonScript components. Each key is handed
 * this manager in InitKeyboard and reports presses through PressKey, which edits whichever
 * TextMeshPro input field has focus at that moment. Shift and the additional-keys button each flip
 * a flag and push it to every known key. Keys added after InitKeyboard are unknown until it is
 * called again.
 */
using System;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.Keyboards
{
    /// <summary>
    /// The virtual keyboard: its keys send text into the focused input field. Shift changes the
    /// case of the letters, the additional-keys button switches the keys to their second values,
    /// and Enter closes the keyboard.
    /// </summary>
    public class KeyboardManager : MonoBehaviour
    {
        public event Action CloseKeyboard;

        public bool IsShifted { get; private set; }

        public bool IsShowingAdditionalKeys { get; private set; }

        private KeyButtonScript[] _keys = Array.Empty<KeyButtonScript>();

        private void Awake()
        {
            InitKeyboard();
        }

        public void InitKeyboard()
        {
            // includeInactive is true, so keys on hidden objects are also collected and kept in
            // step with the shift and additional-key states.
            _keys = GetComponentsInChildren<KeyButtonScript>(true);
            foreach (KeyButtonScript key in _keys)
            {
                key.InitKey(this);
            }
        }

        /// <summary>
        /// "Backspace", "Enter" and "Space" are reserved values, and any other string is appended
        /// as it is. Example: with the field holding "ab", PressKey("c") gives "abc", and a
        /// following "Backspace" gives "ab" again.
        /// </summary>
        public void PressKey(string value)
        {
            TMP_InputField field = FindFocusedInputField();
            switch (value)
            {
                case "Backspace":
                    // The length check keeps Substring from failing on an empty field. With no
                    // focused field, the press is ignored.
                    if (field != null && field.text.Length > 0)
                    {
                        field.text = field.text.Substring(0, field.text.Length - 1);
                    }
                    break;
                // Enter never inserts a line break. CloseKeyboard listeners run first, and then
                // the keyboard object is deactivated, even when no field has focus.
                case "Enter":
                    CloseKeyboard?.Invoke();
                    gameObject.SetActive(false);
                    break;
                case "Space":
                    if (field != null)
                    {
                        field.text += " ";
                    }
                    break;
                default:
                    if (field != null)
                    {
                        field.text += value;
                    }
                    break;
            }
        }

        /// <summary>
        /// Toggles rather than sets, so two presses return to the starting case.
        /// </summary>
        public void PressShift()
        {
            IsShifted = !IsShifted;
            foreach (KeyButtonScript key in _keys)
            {
                key.SetShiftState(IsShifted);
            }
        }

        public void ShowAdditionalKeys()
        {
            IsShowingAdditionalKeys = !IsShowingAdditionalKeys;
            foreach (KeyButtonScript key in _keys)
            {
                key.ShowAdditionalValue(IsShowingAdditionalKeys);
            }
        }

        /// <summary>
        /// On every press, scans the active TMP_InputField objects in the scene and returns the
        /// first focused one, or null.
        /// </summary>
        private static TMP_InputField FindFocusedInputField()
        {
            foreach (TMP_InputField field in FindObjectsOfType<TMP_InputField>())
            {
                if (field.isFocused)
                {
                    return field;
                }
            }

            return null;
        }
    }
}
