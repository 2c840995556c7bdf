/*
 * An input field that locks the global input actions while it has focus. When _openKeyboardEvent
 * is set and the field is interactable, selecting it also sends a keyboard command signal that
 * carries the field itself. Deselect releases the lock, and OnDisable releases it too if the field
 * still holds it, which _holdsGlobalLock tracks. Submit hands the text to the virtual submit
 * listeners before the normal submit runs. Teardown hides the shared keyboard only when one was
 * built.
 */
using Doozy.Runtime.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Core.Singleton;

namespace _Absorber.App.Components.Virtual.Keyboard
{
    public class VirtualInputField : TMP_InputField
    {
        #region Fields and Properties

        /// <summary>
        /// Gates both the keyboard signal on select and the hide call in CloseKeyboard.
        /// </summary>
        [SerializeField]
        protected bool _openKeyboardEvent;

        protected SubmitEvent OnVirtualSubmit => _onVirtualSubmit;

        [SerializeField]
        private SubmitEvent _onVirtualSubmit = new();

        public bool HasDedicatedKeyboard = false;

        [FormerlySerializedAs("dedicitedKeyboard")]
        public VirtualKeyboardInstance dedicatedKeyboard;

        public KeyboardLayouts layout;

        /// <summary>
        /// True between a select and the next deselect, so OnDisable releases only a lock this
        /// field took.
        /// </summary>
        private bool _holdsGlobalLock;

        #endregion

        #region Lifecycle

        protected override void Awake()
        {
            base.Awake();
            onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(string text)
        {
            // Refreshes the displayed label after every text change.
            ForceLabelUpdate();
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            // Global input actions are locked while the field has focus, so typing does not
            // trigger other bindings. OnDeselect or OnDisable releases the lock.
            ActionMapContainer.Instance.SetGlobalLockState(true);
            _holdsGlobalLock = true;

            //show keyboard
            if (!_openKeyboardEvent || !interactable)
                return;

            Signal.Send(StreamId.CommandStream.Keyboard, this, "");
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            ActionMapContainer.Instance.SetGlobalLockState(false);
            _holdsGlobalLock = false;
        }

        public void Submit()
        {
            // Virtual listeners receive the text before the normal submit processing runs.
            _onVirtualSubmit.Invoke(text);

            base.OnSubmit(new BaseEventData(EventSystem.current));
        }

        protected override void OnDestroy()
        {
            // In edit mode the method returns before any teardown, base.OnDestroy included.
            if (!Application.isPlaying)
                return;

            onValueChanged.RemoveListener(OnValueChanged);
            CloseKeyboard();

            base.OnDestroy();
        }

        #endregion

        #region EventSystems

        public override void OnPointerDown(PointerEventData eventData)
        {
            // A press goes through OnSelect, so each press locks input again and can signal the
            // keyboard again, even when the field is already selected.
            OnSelect(eventData);
        }

        #endregion

        #region Utility

        private void CloseKeyboard()
        {
            if (!_openKeyboardEvent)
                return;

            // Skipped when the keyboard singleton was never built, so that teardown does not
            // create one.
            if (!Application.isPlaying ||
                !VirtualKeyboard.IsBuilt)
            {
                return;
            }

            VirtualKeyboard.Instance.HideKeyboard();
        }

        #endregion

        #region MonoBehaviour

        protected override void OnDisable()
        {
            base.OnDisable();
            CloseKeyboard();

            if (_holdsGlobalLock)
            {
                _holdsGlobalLock = false;
                ActionMapContainer.Instance.SetGlobalLockState(false);
            }
        }

        #endregion
    }
}
