/*
 * Keeps a TextMeshPro input field to a 24-hour "HH:MM" time. Each typed character is vetted in
 * OnValidateInput, which inserts the colon, clamps digits and moves the caret. Each change that
 * leaves exactly five characters is sent out as a TimeInput UI event, and destruction sends
 * "00:00" through the same event.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Singleton;
using System;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.UI.Input
{
    public class TimeInput : MonoBehaviour
    {
        TMP_InputField _inputField;

        void Awake()
        {
            _inputField = GetComponent<TMP_InputField>();
            _inputField.onValidateInput += OnValidateInput;
            _inputField.onValueChanged.AddListener(OnValueChanged);
            // Forces the label to redraw on every change, including edits made to text from inside
            // validation.
            _inputField.onValueChanged.AddListener((string content) => _inputField.ForceLabelUpdate());
        }

        void OnDestroy()
        {
            _inputField.onEndEdit.RemoveListener(OnValueChanged);
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.TimeInput, "00:00");
            _inputField.onValueChanged.RemoveAllListeners();
        }
        void OnValueChanged(string str)
        {
            // Only complete values such as "09:45" are published; partial input like "09:4" sends
            // nothing.
            if (str.Length == 5)
            {
                AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.TimeInput, str);
            }
        }
        /// <summary>
        /// Returning '\0' rejects the typed character; any other return value is inserted at index.
        /// </summary>
        char OnValidateInput(string text, int index, char addedChar)
        {
            if (int.TryParse(addedChar.ToString(), out int val))
            {
                //Add colon after the hour digits
                if (text.Length == 2)
                {
                    _inputField.text += ":";
                    index++;
                    _inputField.selectionAnchorPosition = index;
                    _inputField.caretPosition = index + 1;
                }
                else if (text.Length > 2)
                {
                    // Strips and reinserts the colon so it sits after the first two digits, e.g.
                    // "1234" becomes "12:34".
                    string cleanStr = text.Replace(":", "");
                    _inputField.text = (cleanStr.Substring(0, 2) + ":" + cleanStr.Substring(2, cleanStr.Length - 2));
                }
                else if (index == 2)
                {
                    index++;
                }

                switch (index)
                {
                    case 0: //Constrain first digit to limit
                        addedChar = char.Parse(Mathf.Min(2, val).ToString());
                        break;
                    // E.g. text "2" with a typed 7 gives Min(3, 7) = 3, so the hour reads 23; a
                    // first digit of 1 leaves the 7 as typed.
                    case 1: // Constrain second digit to limit if the first is 2
                        if (int.Parse(_inputField.text[0] + "") >= 2)
                        {
                            addedChar = char.Parse(Mathf.Min(3, val).ToString());
                        }
                        break;
                    case 3: // Constrain third digit to limit
                        addedChar = char.Parse(Mathf.Min(5, val).ToString());
                        break;
                    case 4:
                        break;
                    case 5: //Block 5th digit. We wont need it.
                        _inputField.selectionAnchorPosition = index;
                        _inputField.caretPosition = index;
                        return '\0';
                    default:
                        return '\0';
                }
                // Moves the caret past the accepted character so the next keystroke lands after
                // it.
                _inputField.selectionAnchorPosition = index;
                _inputField.caretPosition = index + 1;
                return addedChar;
            }
            else if (index == 2 && addedChar == ':')
            {
                return ':';
            }
            return '\0';
        }
    }

}
