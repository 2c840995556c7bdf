/*
 * Makes a toggle on top of InteractableButtonBase that keeps its own on/off flag, separate from
 * the Interactable's IsToggled. The toggle swaps the icon renderer's shared material between two
 * assets. Start applies _initialToggleState without raising ToggleButton_OnChange. Each click then
 * flips the flag through IsToggleOn, which updates the icon and raises the event. Code can set the
 * state silently through SetToggleWithoutEvent.
 */
using Microsoft.MixedReality.Toolkit.UI;
using System;
using UnityEngine;

namespace UtilityBox.MixedReality
{
    public class ToggleButton : InteractableButtonBase
    {
        [SerializeField] Material _toggleOffIconMaterial;
        [SerializeField] Material _toggleOnIconMaterial;
        [SerializeField] bool _initialToggleState;

        bool _isToggleOn;

        public event Action<bool> ToggleButton_OnChange;

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void Start()
        {
            base.Start();
            Initialize();
        }

        protected override void Reset()
        {
            base.Reset();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnButtonClick()
        {
            base.OnButtonClick();
            // The base raises OnClick before this flip, so OnClick listeners still read the
            // previous IsToggleOn. ToggleButton_OnChange then carries the new value.
            IsToggleOn = !IsToggleOn;
        }

        public bool IsToggleOn
        {
            get { return _isToggleOn; }
            set
            {
                _isToggleOn = value;
                SetButtonIconMaterial(_isToggleOn);
                ToggleButton_OnChange?.Invoke(_isToggleOn);
            }
        }

        void Initialize()
        {
            // Writes the field directly so startup raises no change event.
            _isToggleOn = _initialToggleState;
            SetButtonIconMaterial(_isToggleOn);
        }

        /// <summary>
        /// Change toggle button without invoke toggle event
        /// </summary>
        public void SetToggleWithoutEvent(bool isToggleOn)
        {
            _isToggleOn = isToggleOn;
            SetButtonIconMaterial(_isToggleOn);
        }

        /// <summary>
        /// Read only by Initialize in Start, so setting this later doesn't change the current
        /// state.
        /// </summary>
        public bool InitialToggleState
        {
            get { return _initialToggleState; }
            set { _initialToggleState = value; }
        }

        void SetButtonIconMaterial(bool isToggleOn)
        {
            var targetMaterial = isToggleOn ? _toggleOnIconMaterial : _toggleOffIconMaterial;

            if (_button == null)
            {
                Debug.Log("Button interactable component is null");
                return;
            }

            // The lookup needs a PressableButtonHoloLens2 with an OffsetAnchor/ButtonIcon child.
            // Otherwise it returns null and the message below is logged.
            var buttonIconObject = _button.GetButtonIconObject();

            if (buttonIconObject != null)
            {
                var renderer = buttonIconObject.GetComponent<Renderer>();
                // sharedMaterial puts the asset itself on the renderer, so no per-renderer
                // material copy is created.
                renderer.sharedMaterial = targetMaterial;
                return;
            }
            
            Debug.Log("buttonIconObject is null");
        }
    }
}
