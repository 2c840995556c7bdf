/*
 * Drives a menubar shown on one hand. Initialize shows the panel for the given hand, binds every
 * button to a handler, then disables all buttons. The toggle action opens or closes the bar
 * through Animator triggers. Buttons are enabled only when OpenMenubarAnimationCompleted is
 * called, and disabled again as soon as the bar closes. Menu buttons raise MenuButtonClicked with
 * a MainMenuItemId, disconnect buttons raise DisconenctButtonClicked, and the main and settings
 * buttons only switch animator states. Both hands' buttons are bound and enabled together, even on
 * the hidden panel.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.HandMenu
{
    public class HandMenubarGUIElement : CalriNiaGUIElement
    {
        /// <summary>
        /// Names are hashed once for all instances. Each must match a trigger parameter in the
        /// animator's controller, or setting and resetting it does nothing.
        /// </summary>
        private static readonly int CloseMenuBarTrigger = Animator.StringToHash("CloseMenuBar");
        private static readonly int OpenMenuBarTrigger = Animator.StringToHash("OpenMenuBar");
        private static readonly int OpenSettingsMenuTrigger = Animator.StringToHash("OpenSettingsMenu");
        private static readonly int OpenMainMenuTrigger = Animator.StringToHash("OpenMainMenu");

        [SerializeField] private Animator _handMenubarAnimator;
        /// <summary>
        /// SetCurrentHand activates exactly one of these for Left or Right and touches neither for
        /// any other handedness.
        /// </summary>
        [SerializeField] private GameObject _leftHandPanel;
        [SerializeField] private GameObject _rightHandPanel;
        /// <summary>
        /// Its two listeners are OpenMenubar and CloseMenubar, so its state decides whether the bar
        /// animates open or closed.
        /// </summary>
        [SerializeField] private CalriNiaAction _menubarToggleAction;
        /// <summary>
        /// Every menu button exists once per hand panel, and both copies are bound to the same
        /// MainMenuItemId.
        /// </summary>
        [SerializeField] private CalriNiaAction _meetingMenuAction_LeftHand;
        [SerializeField] private CalriNiaAction _interactionMenuAction_LeftHand;
        [SerializeField] private CalriNiaAction _hierarchyMenuAction_LeftHand;
        [SerializeField] private CalriNiaAction _toolsMenuAction_LeftHand;
        [SerializeField] private CalriNiaAction _optionsMenuAction_LeftHand;
        [SerializeField] private CalriNiaAction _quickToolsHandMenuAction_LeftHand;
        [SerializeField] private CalriNiaAction _licenseMenuAction_LeftHand;
        [SerializeField] private CalriNiaAction _userMenuAction_LeftHand;
        [SerializeField] private CalriNiaAction _aboutMenuAction_LeftHand;
        [SerializeField] private CalriNiaAction _mainMenuButtonAction_LeftHand;
        [SerializeField] private CalriNiaAction _settingsMenuButtonAction_LeftHand;
        [SerializeField] private CalriNiaAction _meetingMenuAction_RightHand;
        [SerializeField] private CalriNiaAction _interactionMenuAction_RightHand;
        [SerializeField] private CalriNiaAction _hierarchyMenuAction_RightHand;
        [SerializeField] private CalriNiaAction _toolsMenuAction_RightHand;
        [SerializeField] private CalriNiaAction _optionsMenuAction_RightHand;
        [SerializeField] private CalriNiaAction _quickToolsHandMenuAction_RightHand;
        [SerializeField] private CalriNiaAction _licenseMenuAction_RightHand;
        [SerializeField] private CalriNiaAction _userMenuAction_RightHand;
        [SerializeField] private CalriNiaAction _aboutMenuAction_RightHand;
        [SerializeField] private CalriNiaAction _mainMenuButtonAction_RightHand;
        [SerializeField] private CalriNiaAction _settingsMenuButtonAction_RightHand;
        /// <summary>
        /// Iterated both when binding and when enabling, so a null list throws in Initialize.
        /// </summary>
        [SerializeField] private List<CalriNiaAction> _disconnectButtons;

        /// <summary>
        /// Subscribers receive only the id, so they cannot tell which hand's button was pressed.
        /// </summary>
        public event Action<MainMenuItemId> MenuButtonClicked;
        public event Action DisconenctButtonClicked;

        /// <summary>
        /// The order matters: the panel is chosen first, actions are bound, and the buttons end
        /// disabled until the opening animation completes. A second call binds the toggle listeners
        /// again.
        /// </summary>
        public void Initialize(Handedness handedness)
        {
            SetCurrentHand(handedness);
            SetButtonsActions();
            EnableOrDisableMenuButtons(false);
        }

        private void SetButtonsActions()
        {
            _menubarToggleAction.AddToggleListener(OpenMenubar, CloseMenubar);

            foreach (CalriNiaAction action in _disconnectButtons)
            {
                // The event is read when the button fires, not when it is bound, so later
                // subscribers are still reached, and with none the invoke is skipped.
                action.SetAction(() => { DisconenctButtonClicked?.Invoke(); });
            }

            _meetingMenuAction_LeftHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.MeetingsMenu); });
            _meetingMenuAction_RightHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.MeetingsMenu); });
            // The interaction buttons map to RendererMenu and the quick tools buttons map to
            // HandMenu, not to ids matching their names.
            _interactionMenuAction_LeftHand
                .SetAction(() => { OnMenuButtonClicked(MainMenuItemId.RendererMenu); });
            _interactionMenuAction_RightHand
                .SetAction(() => { OnMenuButtonClicked(MainMenuItemId.RendererMenu); });
            _hierarchyMenuAction_LeftHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.HierarchyMenu); });
            _hierarchyMenuAction_RightHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.HierarchyMenu); });
            _toolsMenuAction_LeftHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.Tools); });
            _toolsMenuAction_RightHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.Tools); });
            _optionsMenuAction_LeftHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.OptionsMenu); });
            _optionsMenuAction_RightHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.OptionsMenu); });
            _quickToolsHandMenuAction_LeftHand
                .SetAction(() => { OnMenuButtonClicked(MainMenuItemId.HandMenu); });
            _quickToolsHandMenuAction_RightHand
                .SetAction(() => { OnMenuButtonClicked(MainMenuItemId.HandMenu); });
            _licenseMenuAction_LeftHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.LicenseMenu); });
            _licenseMenuAction_RightHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.LicenseMenu); });
            _userMenuAction_LeftHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.UserMenu); });
            _userMenuAction_RightHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.UserMenu); });
            _aboutMenuAction_LeftHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.AboutMenu); });
            _aboutMenuAction_RightHand.SetAction(() => { OnMenuButtonClicked(MainMenuItemId.AboutMenu); });

            // These buttons raise no event; they only switch the bar between its main and settings
            // pages.
            _mainMenuButtonAction_LeftHand.SetAction(OnMainMenuButtonClicked);
            _mainMenuButtonAction_RightHand.SetAction(OnMainMenuButtonClicked);
            _settingsMenuButtonAction_LeftHand.SetAction(OnSettingsMenuButtonClicked);
            _settingsMenuButtonAction_RightHand.SetAction(OnSettingsMenuButtonClicked);
        }

        private void OpenMenubar()
        {
            // A trigger stays set until the animator consumes it. Resetting the opposite trigger
            // keeps a pending close from firing after this open when the toggle is flipped
            // quickly.
            _handMenubarAnimator.ResetTrigger(CloseMenuBarTrigger);
            _handMenubarAnimator.SetTrigger(OpenMenuBarTrigger);
        }

        /// <summary>
        /// Public so it can be called from outside when the opening animation ends; until then
        /// every button stays disabled.
        /// </summary>
        public void OpenMenubarAnimationCompleted()
        {
            EnableOrDisableMenuButtons(true);
        }

        private void CloseMenubar()
        {
            _handMenubarAnimator.ResetTrigger(OpenMenuBarTrigger);
            _handMenubarAnimator.SetTrigger(CloseMenuBarTrigger);
            
            // Buttons are disabled at once rather than after the close animation, so nothing is
            // pressable while the bar closes.
            EnableOrDisableMenuButtons(false);
        }

        private void OnDisconnectButtonClicked(MainMenuItemId menuId)
        {
            MenuButtonClicked?.Invoke(menuId);
        }

        private void OnMenuButtonClicked(MainMenuItemId menuId)
        {
            MenuButtonClicked?.Invoke(menuId);
        }

        private void OnMainMenuButtonClicked()
        {
            _handMenubarAnimator.ResetTrigger(OpenSettingsMenuTrigger);
            _handMenubarAnimator.SetTrigger(OpenMainMenuTrigger);
        }

        private void OnSettingsMenuButtonClicked()
        {
            _handMenubarAnimator.ResetTrigger(OpenMainMenuTrigger);
            _handMenubarAnimator.SetTrigger(OpenSettingsMenuTrigger);
        }

        private void SetCurrentHand(Handedness handedness)
        {
            if (handedness == Handedness.Left)
            {
                _leftHandPanel.SetActive(true);
                _rightHandPanel.SetActive(false);
            }
            else if (handedness == Handedness.Right)
            {
                _leftHandPanel.SetActive(false);
                _rightHandPanel.SetActive(true);
            }
        }

        /// <summary>
        /// Applies to both hands' buttons and every disconnect button. The toggle action is left
        /// alone so the bar can still be opened.
        /// </summary>
        private void EnableOrDisableMenuButtons(bool isEnable)
        {
            foreach (CalriNiaAction action in _disconnectButtons)
            {
                action.SetEnable(isEnable);
            }

            _meetingMenuAction_LeftHand.SetEnable(isEnable);
            _meetingMenuAction_RightHand.SetEnable(isEnable);
            _interactionMenuAction_LeftHand.SetEnable(isEnable);
            _interactionMenuAction_RightHand.SetEnable(isEnable);
            _hierarchyMenuAction_LeftHand.SetEnable(isEnable);
            _hierarchyMenuAction_RightHand.SetEnable(isEnable);
            _toolsMenuAction_LeftHand.SetEnable(isEnable);
            _toolsMenuAction_RightHand.SetEnable(isEnable);
            _optionsMenuAction_LeftHand.SetEnable(isEnable);
            _optionsMenuAction_RightHand.SetEnable(isEnable);
            _quickToolsHandMenuAction_LeftHand.SetEnable(isEnable);
            _quickToolsHandMenuAction_RightHand.SetEnable(isEnable);
            _licenseMenuAction_LeftHand.SetEnable(isEnable);
            _licenseMenuAction_RightHand.SetEnable(isEnable);
            _userMenuAction_LeftHand.SetEnable(isEnable);
            _userMenuAction_RightHand.SetEnable(isEnable);
            _aboutMenuAction_LeftHand.SetEnable(isEnable);
            _aboutMenuAction_RightHand.SetEnable(isEnable);
            _mainMenuButtonAction_LeftHand.SetEnable(isEnable);
            _mainMenuButtonAction_RightHand.SetEnable(isEnable);
            _settingsMenuButtonAction_LeftHand.SetEnable(isEnable);
            _settingsMenuButtonAction_RightHand.SetEnable(isEnable);
        }
    }
}
