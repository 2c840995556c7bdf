/*
 * Fills a message popup from IPopupData: it sets the buttons, the message text, the severity icon
 * and the title, then picks the button layout or the buttonless layout. If the data does not
 * implement IPopupButtons or IPopupMessage, that step is skipped and its objects keep their
 * current state. Pressing any shown button closes the popup and runs the callbacks attached to it.
 * ArrangePopupLayout reads the activeSelf flags that SetButtons sets, so it has to run after it.
 */
using System;
using System.Linq;
using _Absorber.App.Components.UI.Popup.Abstract;
using _Absorber.App.Components.UI.Menu.Priority;
using _Absorber.App.Components.UI.Menu.Popup.Utility;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Visual.Abstractions;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;

namespace _Absorber.MRTK2App.UI.Popup.Handler
{
    [RequireComponent(typeof(ForceMenuPriority))]
    public class MessagePopupMRTKHandler : PopupBase
    {
        [SerializeField] private TMP_Text title;
        [SerializeField] private TMP_Text message;
        [SerializeField] private TMP_Text messageButtonless;
        [SerializeField] private SpriteRenderer icon;
        [OdinSerialize] private IGenericButton okButton;
        [OdinSerialize] private IGenericButton cancelButton;
        [OdinSerialize] private IGenericButton dismissButton;
        [SerializeField] private SeverityIconHolder iconHolder;
        [OdinSerialize] private IGridCollection buttonGrid;
        [OdinSerialize] private IGridCollection contentGrid;
        [SerializeField] private GameObject okButtonObject;
        [SerializeField] private GameObject cancelButtonObject;
        [SerializeField] private GameObject dismissButtonObject;
        [SerializeField] private GameObject buttons;
        [SerializeField] private GameObject buttonlessMessage;
        [SerializeField] private GameObject regularMessage;

        public override void Initialize(IPopupData data)
        {
            base.Initialize(data);
            this.SetButtons(data);
            this.SetMessage(data);
            this.SetIcon(data.Type);
            // A null CustomTitle falls back to the type's title. An empty CustomTitle is passed
            // on, and SetContent then leaves the existing title text in place.
            this.SetContent(title, data.CustomTitle ?? this.GetTitleFromType(data.Type));
            this.ArrangePopupLayout();
            data.Initialized?.Invoke();
        }

        public override void Close() => Destroy(gameObject);

        protected void SetButtons(IPopupData data)
        {
            if (data is not IPopupButtons popupButtons)
            {
                return;
            }

            this.SetButton(okButton, okButtonObject, popupButtons.OkButtonLabel, callbacks: popupButtons.OnOk);
            // Dismiss and cancel share the cancel label and OnCancel, and DismissButton forces off
            // exactly one of them. For example, with DismissButton true the cancel button is
            // forced off, and the dismiss button shows if it has a label or a callback.
            this.SetButton(dismissButton, dismissButtonObject, popupButtons.CancelButtonLabel,
                forceDisable: !popupButtons.DismissButton, callbacks: popupButtons.OnCancel);
            this.SetButton(cancelButton, cancelButtonObject, popupButtons.CancelButtonLabel,
                forceDisable: popupButtons.DismissButton, callbacks: popupButtons.OnCancel);
            buttonGrid?.UpdateCollection();
        }

        private void ArrangePopupLayout()
        {
            // If no button was activated, only the buttonless message and its grid area stay
            // visible.
            var hasButtons = okButtonObject.activeSelf || cancelButtonObject.activeSelf || dismissButtonObject.activeSelf;
            buttons.SetActive(hasButtons);
            buttonlessMessage.SetActive(!hasButtons);
            regularMessage.SetActive(hasButtons);
            contentGrid?.UpdateCollection();
        }

        protected void SetMessage(IPopupData data)
        {
            if (data is not IPopupMessage popupMessage)
            {
                return;
            }

            this.SetContent(message, popupMessage.Content);
            this.SetContent(messageButtonless, popupMessage.Content);
        }

        private void SetButton(IGenericButton button, GameObject buttonObject, string buttonLabel,
            bool forceDisable = false, params Action[] callbacks)
        {
            // OfType drops null entries. A null label with callbacks equal to {null} therefore
            // gives false, and the button object is hidden.
            var permission = (!string.IsNullOrEmpty(buttonLabel) || callbacks.OfType<Action>().Any()) && !forceDisable;
            buttonObject.SetActive(permission);

            if (!permission)
            {
                return;
            }

            button.SetText(buttonLabel ?? string.Empty);
            // Close is subscribed before the callbacks. Each call adds to any handlers already
            // subscribed on the button.
            button.OnButtonClick += _ => this.Close();
            foreach (var callback in callbacks)
            {
                button.OnButtonClick += _ => callback?.Invoke();
            }
        }

        /// <summary>
        /// If the text is empty or the target field is unassigned, the current text is kept.
        /// </summary>
        private void SetContent(TMP_Text content, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            if (content == null)
            {
                return;
            }

            content.text = text;
        }

        protected override void SetIcon(PopupMessageType messageType) => icon.sprite = this.iconHolder.SeverityIcons[messageType];
    }
}
