/*
 * Copies every Unity log message into a TextMeshPro text and lets an MRTK Interactable show or
 * hide that text, with the button label reading ON or OFF. It also forwards every edit of an input
 * field through a static action. OnEnable subscribes to the log callback, the button and the input
 * field, and OnDisable removes all three. Because _enableLog starts false, the console text is
 * hidden on the first enable.
 */
using Microsoft.MixedReality.Toolkit.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace UtilityBox.MixedReality
{
    public class DebugConsoleXR : MonoBehaviour
    {
        [SerializeField] private int _maxCharCount = 50;
        [SerializeField] private TextMeshPro _consoleText;
        [SerializeField] Interactable _toggleLogBtn;

        [SerializeField] TMP_InputField _inputField;

        string _consoleString;
        bool _enableLog;

        /// <summary>
        /// Static, so a subscriber receives edits from the input field of every enabled instance.
        /// </summary>
        public static Action<string> InputFieldValueChanged;


        void OnEnable()
        {
            Application.logMessageReceived += HandleLog;
            _toggleLogBtn.OnClick.AddListener(ToggleLogBtn_OnClick);
            _inputField.onValueChanged.AddListener(InputField_OnValueChanged);
            // Reapplies the stored state on each enable so the text's visibility and the label
            // match _enableLog after a disable and re-enable.
            SetEnabledConsolLog(_enableLog);
        }

        void InputField_OnValueChanged(string inputFieldText)
        {
            InputFieldValueChanged?.Invoke(inputFieldText);
        }

        void OnDisable()
        {
            Application.logMessageReceived -= HandleLog;
            _inputField.onValueChanged.RemoveListener(InputField_OnValueChanged);
            _toggleLogBtn.OnClick.RemoveListener(ToggleLogBtn_OnClick);
        }

        void HandleLog(string message, string stackTrace, LogType type)
        {
            _consoleString += "\n" + type.ToString() + ": " + message;
            _consoleText.text = _consoleString;

            // The text is assigned before trimming, so the shown text can exceed the limit until
            // the next message. Once the length passes _maxCharCount, up to 100 characters are cut
            // from the front. For example, with a limit of 50 and 130 characters, 30 remain.
            if (_consoleString.Length > _maxCharCount)
            {
                _consoleString = _consoleString.Remove(0, Mathf.Min(100, _consoleString.Length));
            }
        }

        void ToggleLogBtn_OnClick()
        {
            ToggleConsolLog();
        }

        void ToggleConsolLog()
        {
            _enableLog = !_enableLog;
            SetEnabledConsolLog(_enableLog);
        }

        void SetEnabledConsolLog(bool enable)
        {
            _consoleText.gameObject.SetActive(enable);
            // GetButtonText needs a PressableButtonHoloLens2 on the same object as the
            // Interactable.
            _toggleLogBtn.GetButtonText().text = enable ? "ON" : "OFF";
        }
    }
}
