/*
 * Shows a username label and an editable display name, and raises NewDisplayNameRequested when the
 * user confirms a changed name. Initialize must run first: it fills both fields, disables the
 * confirm and reset buttons, and only then wires the input field and button callbacks, which
 * OnDestroy removes. _displayName holds the last accepted name. Every edit is compared with it to
 * toggle the buttons, reset copies it back into the field, and confirm replaces it and raises the
 * event.
 */
using System;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.UserManagement
{
    /// <summary>
    /// A GUI page (panel) that displays the account information.
    /// </summary>
    public class UserAccountPanel : CalriNiaGUIElement, IUserAccountPanel
    {
        /// <summary>
        /// Raised with the new, non-empty display name after confirm; the success notification is
        /// created right after the invoke, without any result from the listeners.
        /// </summary>
        public event Action<string> NewDisplayNameRequested;

        [SerializeField]
        [Tooltip("The TMP Text Field that displays the Username")]
        private TMP_Text _userNameTextField;
        
        [SerializeField]
        [Tooltip("The TMP Text Field that displays the Display Name")]
        private TMP_InputField _displayNameInputField;

        [SerializeField] 
        private CalriNiaAction _confirmButtonAction;
        
        [SerializeField] 
        private CalriNiaAction _resetButtonAction;
        
        [Tooltip("Notification to show upon successful Display Name change.")]
        [SerializeField]
        private ARESAcknowledgementNotificationContainer _successfulDisplayNameChangeContainer;
        
        /// <summary>
        /// Last accepted display name: the baseline that edits are compared with and that reset
        /// restores.
        /// </summary>
        private string _displayName;
        
        /// <summary>
        /// Initializes the GUI.
        /// </summary>
        /// <param name="initialUserName"> The user's Username. </param>
        /// <param name="initialDisplayName"> The user's Display Name. </param>
        public void Initialize(string initialUserName, string initialDisplayName)
        {
            SetUserName(initialUserName);
            SetDisplayName(initialDisplayName);

            // Buttons start off because the field still holds the accepted name, so there is
            // nothing to confirm or reset yet.
            SetButtonsEnabled(false);
            RegisterEvents();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            UnregisterEvents();
        }
        
        /// <summary>
        /// Sets a new user name.
        /// </summary>
        /// <param name="newUserName"> The new user name. </param>
        public void SetUserName(string newUserName)
        {
            _userNameTextField.text = newUserName;
        }
        
        /// <summary>
        /// Sets a new display name.
        /// </summary>
        /// <param name="newDisplayName"> The new display name. </param>
        public void SetDisplayName(string newDisplayName)
        {
            // The baseline is updated before the field text, so if setting the text raises
            // onValueChanged the handler sees equal values and keeps the buttons disabled.
            _displayName = newDisplayName;
            _displayNameInputField.text = newDisplayName;
        }

        private void SetButtonsEnabled(bool areButtonsEnabled)
        {
            _confirmButtonAction.IsEnable = areButtonsEnabled;
            _resetButtonAction.IsEnable = areButtonsEnabled;
        }
        
        /// <summary>
        /// Triggers the event that a new display name has to be requested.
        /// </summary>
        /// <param name="newDisplayName"> The submitted new display name. </param>
        private void RequestDisplayNameAccountProperty(string newDisplayName)
        {
            // Null or empty names are dropped without raising the event or moving the baseline.
            if (!string.IsNullOrEmpty(newDisplayName))
            {
                _displayName = newDisplayName;
                NewDisplayNameRequested?.Invoke(newDisplayName);
            }
        }

        #region Registering and unregestering ui events
        private void RegisterEvents()
        {
            _displayNameInputField.onValueChanged.AddListener(Gui_OnDisplayNameChanged);
            _confirmButtonAction.SetAction(Gui_OnConfirmClicked);
            _resetButtonAction.SetAction(Gui_OnResetClicked);
        }

        private void UnregisterEvents()
        {
            _displayNameInputField.onValueChanged.RemoveListener(Gui_OnDisplayNameChanged);
            _confirmButtonAction.RemoveAction(Gui_OnConfirmClicked);
            _resetButtonAction.RemoveAction(Gui_OnResetClicked);
        }
        #endregion

        #region UI Callbacks

        private void Gui_OnResetClicked()
        {
            // Restores the last accepted name; the following onValueChanged, if raised, compares
            // equal and turns the buttons off.
            _displayNameInputField.text = _displayName;
        }
        

        private void Gui_OnConfirmClicked()
        {
            // A click with an unchanged name does nothing and leaves the buttons as they are.
            if (_displayNameInputField.text != _displayName)
            {
                RequestDisplayNameAccountProperty(_displayNameInputField.text);
                CalnoDex.NotificationService.CreateNotification(_successfulDisplayNameChangeContainer);
                SetButtonsEnabled(false);
            }
        }
        
        private void Gui_OnDisplayNameChanged(string newDisplayName)
        {
            // Example: with baseline "Guest", typing "Guest2" enables both buttons, and deleting
            // back to "Guest" disables them again.
            var newDisplayNameProvidedAndIsDifferent = (newDisplayName != _displayName);
            SetButtonsEnabled(newDisplayNameProvidedAndIsDifferent);
        }
        #endregion
    }
}
