/*
 * Runs the on-screen keyboards. Awake spawns one inactive instance per configured layout, records
 * each one's menu position and parks it at the spawn offset. A Doozy signal on the Keyboard stream
 * carrying a VirtualInputField goes through SwapKeyboardLayout to ShowKeyboard, which picks an
 * instance, binds the field that keys will edit, and restores the recorded position after a frame
 * delay. PressKey and ExecuteFunction then edit that field's text and caret. When a keyboard has
 * its own input field, each change is mirrored back to the field that opened it. A CloseKeyboard
 * ping or the Escape key unbinds everything through HideKeyboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.App.Components.UI.Menu.Priority;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Languages;
using _Absorber.Core.Managers.Absorber;
using Cysharp.Threading.Tasks;
using Plugins.Doozy.Runtime.SignalUtility;
using Microsoft.Extensions.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using ZLogger;
using Event = UnityEngine.Event;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using CommandStream = Doozy.Runtime.Signals.StreamId.CommandStream;

namespace _Absorber.App.Components.Virtual.Keyboard
{
    [AbsLog(ExcludeDefaultMethodLogs = true)]
    public class VirtualKeyboard : AbsorberManager<VirtualKeyboard>
    {
        public float ContinuousDelay { get; } = 0.1f;

        [SerializeField]
        private KeyboardReference[] _keyboardReferences;
        /// <summary>
        /// Any state other than None counts as modified, so PressKey uses the button's ShiftValue.
        /// </summary>
        public bool IsModified => ModifierState != ModifierState.None;
        /// <summary>
        /// Starts as Modified, so the first character typed uses its shifted value.
        /// </summary>
        public ModifierState ModifierState { get; private set; } = ModifierState.Modified;
        
        [SerializeField]
        private KeyboardLayouts _currentKeyboardLayout = KeyboardLayouts.None;
        [SerializeField]
        private Vector3 _spawnOffset;
        [SerializeField]
        private int _spawnDelayFrames = 10;
        
        /// <summary>
        /// Maps each layout to its spawned instance and the menu position that instance's
        /// ForceMenuPriority had before it was parked at the spawn offset. The position is zero
        /// when there is no ForceMenuPriority.
        /// </summary>
        private Dictionary<KeyboardLayouts, (VirtualKeyboardInstance, Vector3)> _keyboardInstances = new();
        
        public Language CurrentLanguage;
        private Dictionary<KeyboardLayouts, VirtualKeyboardInstance> _keyboards;
        /// <summary>
        /// Set only when the active keyboard has its own input field. It is then the field that
        /// opened the keyboard: it is disabled and receives mirrored text.
        /// </summary>
        private VirtualInputField _reflectedInputField;
        /// <summary>
        /// The field that key presses and function keys edit; it is null while no keyboard is
        /// shown.
        /// </summary>
        private VirtualInputField _activeInputField;
        public VirtualKeyboardInstance ActiveKeyboard { get; private set; }
        private Dictionary<KeyFunction, Action> _functionKeys = new();
        /// <summary>
        /// Raised by LanguageChange; its only subscriber is the handler added in Awake, which
        /// stores the new language.
        /// </summary>
        private event ChangeLanguage OnLanguageChange;
        
        private SignalProcessor<CommandStream, VirtualInputField> _openKeyboard;
        private SignalProcessor<CommandStream> _closeKeyboard;
        
        private delegate void ChangeLanguage(Language newLanguage);

        public override void Awake()
        {
            base.Awake();
            
            _keyboards = new();
            // Dictionary.Add throws if two references use the same layout.
            foreach (var keyboardReference in _keyboardReferences)
            {
                _keyboards.Add(keyboardReference.Layout, keyboardReference.Instance);
            }

            _openKeyboard = new SignalProcessor<CommandStream, VirtualInputField>(CommandStream.Keyboard);
            _closeKeyboard = new SignalProcessor<CommandStream>(CommandStream.CloseKeyboard);

            foreach (KeyValuePair<KeyboardLayouts,VirtualKeyboardInstance> layout in _keyboards)
            {
                // A null prefab is skipped with a warning and gets no entry in _keyboardInstances.
                if (layout.Value == null)
                {
                    Logger.Warning(this, $"Keyboard is null: {layout.Key}");
                    continue;
                }

                var instance = Instantiate(layout.Value);
                // The position is recorded here, before the line that overwrites it with the spawn
                // offset.
                _keyboardInstances.Add(layout.Key,(instance, instance.ForceMenuPriority?.MenuPosition ?? Vector3.zero));
                instance.gameObject.SetActive(false);
                
                if(instance.ForceMenuPriority != null)
                {
                    instance.ForceMenuPriority.Position = _spawnOffset;
                    instance.ForceMenuPriority.ForcePriority();
                }
            }

            OnLanguageChange += VirtualKeyboard_OnLanguageChange;
            InitFunctionKeys();
        }

        private void OnEnable()
        {
            if (_openKeyboard != null)
            {
                // Awake runs before OnEnable on the same object, so the processors exist by the
                // first enable.
                _openKeyboard.DataReceived += SwapKeyboardLayout;
            }
            if (_closeKeyboard != null)
            {
                _closeKeyboard.PingReceived += HideKeyboard;
            }
        }

        private void OnDisable()
        {
            if (_openKeyboard != null)
            {
                _openKeyboard.DataReceived -= SwapKeyboardLayout;
            }
            if (_closeKeyboard != null)
            {
                _closeKeyboard.PingReceived -= HideKeyboard;
            }
        }

        private void OnDestroy()
        {
            if(_activeInputField != null)
                _activeInputField.onValueChanged.RemoveListener(OnValueChanged);
        }

        /// <summary>
        /// Shows the layout SwapKeyboardLayout picked. Throws if that layout has no spawned
        /// instance, for example when its prefab reference was null in Awake.
        /// </summary>
        private void ShowKeyboard(VirtualInputField inputField)
        {
            // Rebinding runs only when the layout's instance is not already the active keyboard.
            // Otherwise the current binding and text are kept, and the keyboard is only re-shown
            // and repositioned.
            if (ActiveKeyboard != _keyboardInstances[_currentKeyboardLayout].Item1)
            {
                // Unhooks the previous field so it stops mirroring before a new field is bound.
                _activeInputField?.onValueChanged.RemoveListener(OnValueChanged);
                ActiveKeyboard?.gameObject.SetActive(false);

                // A field with a dedicated keyboard uses that keyboard instead of the layout
                // instance.
                ActiveKeyboard = !inputField.HasDedicatedKeyboard
                    ? _keyboardInstances[_currentKeyboardLayout].Item1
                    : inputField.dedicatedKeyboard;
                // If the keyboard has its own field, typing goes there and the caller's field
                // becomes the mirror. Otherwise the caller's field is edited directly, and no
                // field is reflected.
                _activeInputField = ActiveKeyboard.OnKeyboardInputField ?? inputField;
                _reflectedInputField = ActiveKeyboard.OnKeyboardInputField != null ? inputField : null;

                // Copies only the text, not the caret, into the active field. When both arguments
                // are the same field, it simply refreshes the label.
                MimicInputField(inputField, _activeInputField, false);

                if (_reflectedInputField != null)
                {
                    // The caller's field stays non-interactable while the keyboard's own field is
                    // in use; HideKeyboard restores it.
                    _reflectedInputField.interactable = false;
                }

                _activeInputField.ActivateInputField();
                _activeInputField.onValueChanged.AddListener(OnValueChanged);
            }

            ActiveKeyboard.gameObject.SetActive(true);
            // The recorded position is applied after a delay, by SetKeyboardOffset.
            SetKeyboardOffset(ActiveKeyboard.ForceMenuPriority, _keyboardInstances[_currentKeyboardLayout].Item2);
            _activeInputField?.MoveTextEnd(true);
            ActiveKeyboard.EnableFollow();
        }
        
        /// <summary>
        /// Waits _spawnDelayFrames Update frames (10 by default) before moving the menu. Being
        /// async void, it returns to ShowKeyboard at once, and nobody awaits it.
        /// </summary>
        private async void SetKeyboardOffset(ForceMenuPriority forceMenuPriority, Vector3 offset)
        {
            await UniTask.DelayFrame(_spawnDelayFrames, PlayerLoopTiming.Update);

            if (forceMenuPriority != null)
            {
                forceMenuPriority.Position = offset;
                forceMenuPriority.ForcePriority();
            }
        }

        private void OnValueChanged(string text)
        {
            if (_activeInputField != null)
            {
                // When the field becomes empty while no modifier is on, the state re-arms to
                // Modified, so the next character is shifted again.
                if (string.IsNullOrEmpty(_activeInputField?.text) && ModifierState == ModifierState.None)
                {
                    ModifierState = ModifierState.Modified;
                }
            }

            // copyPosition defaults to true here, so both the text and the caret are mirrored into
            // the reflected field.
            MimicInputField(_activeInputField, _reflectedInputField);
        }

        public void HideKeyboard()
        {
            // The CloseKeyboard UI event fires before the keyboard is deactivated and parked back
            // at the spawn offset.
            ActiveKeyboard?.EventTrigger?.InvokeEvent(EventUIType.CloseKeyboard, ActiveKeyboard.PriorityMenu);
            ActiveKeyboard?.gameObject.SetActive(false);
            if (ActiveKeyboard != null && ActiveKeyboard.ForceMenuPriority != null)
            {
                ActiveKeyboard.ForceMenuPriority.Position = _spawnOffset;
                ActiveKeyboard.ForceMenuPriority.ForcePriority();
            }

            ActiveKeyboard = null;
            _activeInputField = null;
            if (_reflectedInputField != null)
            {
                _reflectedInputField.interactable = true;
            }
        }

        private void InitFunctionKeys()
        {
            // Add throws if this runs twice; it is called once, from Awake.
            _functionKeys.Add(KeyFunction.CaretRight, RightArrow);
            _functionKeys.Add(KeyFunction.CaretLeft, LeftArrow);
            _functionKeys.Add(KeyFunction.Escape, Escape);
            _functionKeys.Add(KeyFunction.Shift, Shift);
            _functionKeys.Add(KeyFunction.Backspace, Backspace);
            _functionKeys.Add(KeyFunction.Delete, Delete);
            _functionKeys.Add(KeyFunction.LanguageChange, LanguageChange);
            _functionKeys.Add(KeyFunction.Enter, Enter);
        }

        private void SwapKeyboardLayout(VirtualInputField inputField)
        {
            _currentKeyboardLayout = inputField.layout;

            // A field with a dedicated keyboard hides any active keyboard that is not the numpad
            // and forces the numpad layout. ShowKeyboard's comparison then runs against the numpad
            // instance.
            if (inputField != null && inputField.HasDedicatedKeyboard)
            {
                if (ActiveKeyboard != null && ActiveKeyboard.KeyboardLayout != KeyboardLayouts.Keyboard_Numpad)
                {
                    ActiveKeyboard.gameObject.SetActive(false);
                    ActiveKeyboard = null;
                }

                _currentKeyboardLayout = KeyboardLayouts.Keyboard_Numpad;
            }

            ShowKeyboard(inputField);
            // The OpenKeyboard UI event fires only after ShowKeyboard has chosen and shown the
            // keyboard.
            ActiveKeyboard?.EventTrigger?.InvokeEvent(EventUIType.OpenKeyboard,
                ActiveKeyboard.PriorityMenu);
        }

        private void MimicInputField(TMP_InputField original, TMP_InputField copy, bool copyPosition = true)
        {
            // Nothing happens if either field is null. ForceLabelUpdate makes the copy redraw its
            // new text at once.
            if (original != null && copy != null)
            {
                copy.text = original.text;

                if (copyPosition)
                {
                    copy.stringPosition = original.stringPosition;
                }

                copy.ForceLabelUpdate();
            }
        }

        public void PressKey(ButtonData buttonValue)
        {
            string value = "";
            if (IsModified)
            {
                value = buttonValue.ShiftValue;
            }
            else
            {
                value = buttonValue.Value;
            }

            // Only the one-shot Modified state drops back to None, and only after a non-empty
            // value. Later states, reached by pressing Shift again, persist across keys.
            if (!string.IsNullOrEmpty(value) && ModifierState == ModifierState.Modified)
            {
                ModifierState = ModifierState.None;
            }

            // ActiveKeyboard and its InputValidator must be set, or this line throws. The value is
            // inserted at the caret only if the validator accepts it. For example, text "ab",
            // caret 1 and value "X" give "aXb" with the caret at 2.
            if (ActiveKeyboard.InputValidator.Validate(_activeInputField.text, _activeInputField.stringPosition,
                    value))
            {
                _activeInputField.text = _activeInputField.text.Insert(_activeInputField.stringPosition, value);
                _activeInputField.stringPosition += value.Length;
            }
        }

        public void ExecuteFunction(KeyFunction function)
        {
            if (_activeInputField == null)
                return;
            
            // The indexer throws KeyNotFoundException for any function not registered in
            // InitFunctionKeys.
            _functionKeys?[function].Invoke();
        }
        public void UpdateKeyboardInputField(string text)
        {
            if (_activeInputField != null)
            {
                // Unlike PressKey, this does not raise onValueChanged, so nothing is mirrored and
                // the modifier state does not change.
                _activeInputField.SetTextWithoutNotify(text);
                _activeInputField.ForceLabelUpdate();
            }
        }
        private void Enter()
        {
            // The reflected field is submitted first, then the field being typed into.
            if (_reflectedInputField != null)
            {
                _reflectedInputField.Submit();
            }
            _activeInputField?.Submit();
        }

        private void LanguageChange()
        {
            // English switches to Hebrew; any other language switches to English.
            OnLanguageChange?.Invoke(CurrentLanguage == Language.English ? Language.Hebrew : Language.English);
        }

        private void ResetCapsLock()
        {
            ModifierState = ModifierState.None;
        }

        private void Shift()
        {
            // Enum.GetValues returns members sorted by value, so Last() is the highest-valued one.
            // Shift steps the state up by one, and from that highest state it wraps to None.
            if ((int)ModifierState + 1 <=
                (int)Enum.GetValues(typeof(ModifierState)).Cast<ModifierState>().Last())
            {
                ModifierState state = ModifierState;
                ModifierState = state + 1;
                return;
            }

            ResetCapsLock();
        }

        private void Delete()
        {
            // A Delete key event goes to the field first, and then the whole text is cleared
            // regardless.
            _activeInputField.ProcessEvent(Event.KeyboardEvent(Key.Delete.ToString()));
            _activeInputField.text = String.Empty;
            // Clearing re-arms the one-shot shift, just as OnValueChanged does for an empty field.
            if (!IsModified)
            {
                ModifierState = ModifierState.Modified;
            }

            _activeInputField.ForceLabelUpdate();
        }

        private void Escape()
        {
            HideKeyboard();
        }

        private void Backspace()
        {
            // A selection exists when the anchor or the focus differs from the caret. The selected
            // range is removed, whichever end comes first, and the caret is placed at its start.
            // For example, "hello" with ends 1 and 4 becomes "ho" with the caret at 1.
            if (_activeInputField.selectionFocusPosition != _activeInputField.stringPosition || _activeInputField.selectionAnchorPosition != _activeInputField.stringPosition)
            {
                if(_activeInputField.selectionAnchorPosition > _activeInputField.selectionFocusPosition)
                {
                    _activeInputField.text = _activeInputField.text.Substring(0,_activeInputField.selectionFocusPosition) + _activeInputField.text.Substring(_activeInputField.selectionAnchorPosition);
                    _activeInputField.stringPosition = _activeInputField.selectionFocusPosition;
                    
                    _activeInputField.stringPosition = _activeInputField.selectionFocusPosition;
                    
                    return;
                }
                
                _activeInputField.text = _activeInputField.text.Substring(0,_activeInputField.selectionAnchorPosition) + _activeInputField.text.Substring(_activeInputField.selectionFocusPosition);
                _activeInputField.stringPosition = _activeInputField.selectionAnchorPosition;
                
                
                _activeInputField.stringPosition = _activeInputField.selectionAnchorPosition;
                
                return;
            }
            
            // Get caret position
            int textPosition = _activeInputField.stringPosition;
            
            // With no selection and the caret at 0, nothing is removed.
            if (textPosition > 0)
            {
                // Move caret position back 1 and delete character at this position
                textPosition--;
                _activeInputField.text = _activeInputField.text.Remove(textPosition, 1);
                _activeInputField.stringPosition = textPosition;
            }
        }

        private void LeftArrow()
        {
            // For any language other than English, the arrows swap, so the left arrow moves the
            // caret forward in the string.
            if (CurrentLanguage == Language.English)
            {
                Left();
                return;
            }

            Right();
        }

        private void RightArrow()
        {
            if (CurrentLanguage == Language.English)
            {
                Right();
                return;
            }

            Left();
        }

        private void Left()
        {
            int stringPosition = _activeInputField.stringPosition;

            // Decrement position and update text field
            if (stringPosition > 0)
            {
                stringPosition--;
                _activeInputField.stringPosition = stringPosition;
            }
        }

        private void Right()
        {
            int stringPosition = _activeInputField.stringPosition;

            // Increment position and update text field
            if (stringPosition < _activeInputField.text.Length)
            {
                stringPosition++;
                _activeInputField.stringPosition = stringPosition;
            }
        }

        private void VirtualKeyboard_OnLanguageChange(Language newLanguage)
        {
            CurrentLanguage = newLanguage;
        }

        /// <summary>
        /// An inspector entry pairing a layout with the keyboard prefab that Awake spawns for it.
        /// </summary>
        [Serializable]
        public class KeyboardReference
        {
            public KeyboardLayouts Layout => _layout;
            
            [SerializeField]
            private KeyboardLayouts _layout;
            
            public VirtualKeyboardInstance Instance => _instance;
            
            [SerializeField]
            private VirtualKeyboardInstance _instance;
        }
        
        #region Logger
        /// <summary>
        /// The logger is created on first use, and the before-scene-load hook rebuilds it only if
        /// it was already created.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<VirtualKeyboard>);
        private static ILogger Logger => _loggerLazy.Value;
        
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<VirtualKeyboard>); // Refresh logger if unity context was destroyed.
        }
        #endregion
    }
}
