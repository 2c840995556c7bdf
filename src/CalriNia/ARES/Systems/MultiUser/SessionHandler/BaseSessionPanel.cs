/*
 * Drives a session connect panel built around a host address input field. InitializeGuiActions
 * wires the create, join, QR code and clear buttons to handlers and starts from an empty field:
 * create is enabled, join is disabled and the feedback markers are hidden. Every edit or clear
 * stores the text in HostAddressText and re-evaluates the buttons, asking the subclass's
 * IsInputFieldTextValid whether the text is acceptable. Create and QR code go through the
 * BaseConnectionSessionGUIActions delegates, while joining is left to the subclass.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public abstract class BaseSessionPanel : BaseSessionGuiElement
    {
        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private CalriNiaAction _createSessionAction;
        [SerializeField] private CalriNiaAction _connectViaQRCodeAction;
        [SerializeField] private CalriNiaAction _clearInputField;
        [SerializeField] private CalriNiaAction _joinSessionAction;
        [SerializeField] private GameObject _inputFieldFeedbackLabel;
        [SerializeField] private GameObject _validInputFieldFeedback;
        [SerializeField] private GameObject _invalidInputFieldFeedback;

        /// <summary>
        /// Mirrors the input field text and is kept in step by the change and clear handlers.
        /// </summary>
        protected string HostAddressText;

        protected CalriNiaAction CreateSessionAction => _createSessionAction;
        protected CalriNiaAction JoinSessionAction => _joinSessionAction;
        protected CalriNiaAction ConnectViaQRCodeAction => _connectViaQRCodeAction;
        protected CalriNiaAction ClearInputField => _clearInputField;
        /// <summary>
        /// Null when the stored actions are not a BaseConnectionSessionGUIActions.
        /// </summary>
        protected BaseConnectionSessionGUIActions PanelActions => GuiActions as BaseConnectionSessionGUIActions;

        /// <summary>
        /// The base call must come first so that GuiActions is set and the subclass Initialize has
        /// run before the buttons get their handlers.
        /// </summary>
        public override void InitializeGuiActions(BaseSessionGUIActions actions)
        {
            base.InitializeGuiActions(actions);
            _createSessionAction.SetAction(Gui_CreateSession);
            _joinSessionAction.SetAction(Gui_JoinSession);
            _connectViaQRCodeAction.SetAction(Gui_ConnectViaQrCodeActionInvoke);
            _inputField.onValueChanged.AddListener(InputField_ValueChanged);
            _clearInputField.SetAction(ClearInputField_Action);
            _createSessionAction.SetEnable(true);
            _joinSessionAction.SetEnable(false);
            SetInputFieldValidFeedback(false, true);
        }

        protected abstract bool IsInputFieldTextValid(string text);

        private void Gui_ConnectViaQrCodeActionInvoke()
        {
            PanelActions.ConnectViaQRCode?.Invoke();
        }

        private void InputField_ValueChanged(string newText)
        {
            HostAddressText = newText;

            UpdateRemoteAddressChanged();
        }

        private void UpdateRemoteAddressChanged()
        {
            // Create and join exclude each other: an empty address offers create, and any text
            // offers join.
            bool remoteAddressTextIsEmpty = string.IsNullOrEmpty(HostAddressText);
            _createSessionAction.SetEnable(remoteAddressTextIsEmpty);
            _joinSessionAction.SetEnable(!remoteAddressTextIsEmpty);
            if (remoteAddressTextIsEmpty)
            {
                SetInputFieldValidFeedback(false, true);
                return;
            }

            bool isInputFieldTestValid = IsInputFieldTextValid(HostAddressText);
            // The empty case has already returned above, so the second argument is false here and
            // either the valid or the invalid marker is shown.
            SetInputFieldValidFeedback(isInputFieldTestValid, HostAddressText.Length == 0);
        }

        /// <summary>
        /// With hideAlways true, both markers are hidden and the plain label shows. Otherwise
        /// isValid picks the valid or the invalid marker. For example, text that passes validation
        /// gives (true, false): valid marker on, invalid marker off, label off.
        /// </summary>
        private void SetInputFieldValidFeedback(bool isValid, bool hideAlways)
        {
            _validInputFieldFeedback.SetActive(isValid && !hideAlways);
            _invalidInputFieldFeedback.SetActive(!isValid && !hideAlways);
            _inputFieldFeedbackLabel.SetActive(hideAlways);
            _joinSessionAction.SetEnabledState(isValid);
        }

        private void ClearInputField_Action()
        {
            _inputField.text = "";
            HostAddressText = "";

            UpdateRemoteAddressChanged();
        }

        private void Gui_CreateSession()
        {
            PanelActions?.CreateSession?.Invoke();
        }

        protected abstract void Gui_JoinSession();
    }
}
