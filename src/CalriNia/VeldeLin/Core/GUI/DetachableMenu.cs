/*
 * GUI window that can ride on an anchor transform or stay where it was left. Initialize wires the
 * detach, attach and close button actions. SetAttachedState swaps which button shows and raises
 * OnAttachedStateChanged, and LateUpdate moves the window onto the anchor each frame while it is
 * attached. Closing and the Vuforia toggle only raise events, leaving the response to listeners.
 */
namespace CalriNia.VeldeLin.Core.GUI
{
    using System;
    using ARES.Systems.SceneManagement;
    using CalriNia.VeldeLin.Definitions.UserInterface;
    using UnityEngine;

    public class DetachableMenu : CalriNiaGUIElement
    {
#pragma warning disable 649
        [SerializeField] private GameObject _detachButton;
        [SerializeField] private GameObject _attachButton;
        
        [SerializeField] private CalriNiaAction _detachButtonAction;
        [SerializeField] private CalriNiaAction _attachButtonAction;
        [SerializeField] private CalriNiaAction _closeButtonAction;
        
        [SerializeField] private BoxCollider _detachGrabCollider;
#pragma warning restore 649
        
        private MainMenuItemId _menuId;
        
        public Vector3 OffSetPosition;
        private readonly Vector3 _handMainMenuOffsetPosition = new Vector3(0f, 0f, -0.1f);

        public Vector3 OffsetRotation;

        public event EventHandler<bool> OnDetachableMenuCloseButtonPressed;


        public event EventHandler<bool> OnAttachedStateChanged;

        public bool IsAttached { get; private set; }
        /// <summary>
        /// Looked up with GetComponent on every access; a missing scaler gives a multiplier of 1.
        /// </summary>
        private PlatformDepended_Scaler _platformDependedScaler => GetComponent<PlatformDepended_Scaler>();
        private Transform Anchor { get; set; }

        public void Initialize(MainMenuItemId menuId)
        {
            SetMenuId(menuId);
            SetButtonsAction();
        }

        private void SetButtonsAction()
        {
            // Any action left unassigned in the inspector is skipped, so its button does nothing.
            if (_detachButtonAction)
            {
                _detachButtonAction.SetAction(DetachWindow);
            }
            if (_attachButtonAction)
            {
                _attachButtonAction.SetAction(AttachWindow);
            }
            if (_closeButtonAction)
            {
                _closeButtonAction.SetAction(Close);
            }
        }

        private void SetMenuId(MainMenuItemId menuId)
        {
            _menuId = menuId;
        }

        /// <summary>
        /// Only sets the attached state; it does not change whether the GameObject is active.
        /// </summary>
        public void Open(bool attached)
        {
            SetAttachedState(attached);
        }

        public void Close()
        {
            OnDetachableMenuCloseButtonPressed?.Invoke(this, true);
        }
        
        public event EventHandler<bool> OnSetEnableForVuforia;
        
        public void SetEnabledForVuforia(bool enabled)
        {
            OnSetEnableForVuforia?.Invoke(this, enabled);
        }

        private void LateUpdate()
        {
            // Runs after Update each frame. With no anchor, or while detached, the window keeps
            // its current pose.
            if (Anchor == null)
            {
                return;
            }

            if (IsAttached)
            {
                float platformMultiplier = GetPlatformScaleMultiplier();
                transform.rotation = Anchor.rotation;
                // The offset is scaled, then rotated into the anchor's frame. For example, offset
                // (0, 0, 0.5), multiplier 2 and an identity anchor rotation put the window 1 unit
                // along the anchor's forward axis.
                transform.position = Anchor.position + transform.rotation * (OffSetPosition * platformMultiplier);
            }
        }

        private float GetPlatformScaleMultiplier()
        {
            if (_platformDependedScaler != null)
            {
                return _platformDependedScaler.CurrentScaleMultiplier;
            }

            return 1;
        }

        [Serializable]
        private struct ColliderParameters
        {
            public Vector3 Center;
            public Vector3 Size;
        }

        public void SetAnchor(Transform anchor)
        {
            Anchor = anchor;
        }

        public virtual void SetAttachedState(bool value)
        {
            IsAttached = value;
            
            // Only _detachButton is checked, so _attachButton must be assigned whenever
            // _detachButton is.
            if (_detachButton)
            {
                _detachButton.SetActive(value);
                _attachButton.SetActive(!value);
            }

            // A throwing handler is logged rather than propagated. By then the state and buttons
            // are already updated, and the caller carries on.
            try
            {
                OnAttachedStateChanged?.Invoke(this, IsAttached);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public void ToggleAttachedState()
        {
            SetAttachedState(!IsAttached);
        }

        public void AttachWindow()
        {
            // Returns early when already attached, so no redundant OnAttachedStateChanged fires;
            // ToggleAttachedState has no such guard.
            if (IsAttached)
            {
                return;
            }

            SetAttachedState(true);
        }

        public void DetachWindow()
        {
            if (!IsAttached)
            {
                return;
            }

            SetAttachedState(false);
        }

        public void Detach(Vector3 newPosition, Quaternion newRotation)
        {
            SetAttachedState(false);
            // Clearing the anchor keeps LateUpdate from moving the window, even if it is attached
            // again, until SetAnchor supplies a new one.
            SetAnchor(null);
            transform.position = newPosition;
            transform.rotation = newRotation;
        }
    }
}
