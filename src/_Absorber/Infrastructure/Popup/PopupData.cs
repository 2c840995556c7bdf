/*
 * Abstract base for popup descriptions, holding content, buttons, timing, placement, priority and
 * lifecycle callbacks. Values are set through fluent setters that return the object itself, typed
 * as PopupData. Subclass setters must therefore come before these in a chain. Setters named
 * PerformOn... combine delegates rather than replace them. Several setters fill a raw string and a
 * localized string side by side.
 */
using System;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.Infrastructure.Popup
{
    public abstract class PopupData : IPopupData
    {
        /// <summary>
        /// Info unless SetMessageType changes it.
        /// </summary>
        public PopupMessageType Type { get; set; } = PopupMessageType.Info;
        public Action OnOpened { get; set; }
        public Action OnClosed { get; set; }
        public VisualElement VisualElement { get; set; }
        public GameObject Prefab { get; set; }
        /// <summary>
        /// Null means no duration has been set.
        /// </summary>
        public float? Duration { get; set; }
        public string CustomTitle { get; set; }
        public PopupPriority Priority { get; set; }
        public Action Initialized { get; set; }
        public Action ClosePopup { get; set; }
        /// <summary>
        /// InputPopup and MessagePopup hide this with their own Position, and SetPosition writes
        /// only this base one.
        /// </summary>
        public PopupPosition Position { get; set; }
        public bool IsShowing { get; set; }
        public bool EnableOverlay { get; set; }

        
        public Action OnOk { get; set; }
        public Action OnCancel { get; set; }
        
        public string OkButtonLabel { get; set; }
        public string CancelButtonLabel { get; set; }
        
        public bool DismissButton { get; set; }
        
        public LocalizedString LocalizedCustomTitle { get; set; }
        public LocalizedString LocalizedOkButtonLabel { get; set; }
        public LocalizedString LocalizedCancelButtonLabel { get; set; }
        
        public PopupData SetDuration(float duration)
        { 
            Duration = duration;
            return this;
        }

        public PopupData SetOverlay(bool hasOverlay)
        {
            EnableOverlay = hasOverlay;
            return this;
        }

        public PopupData SetDuration(PopupDuration duration)
        {
            // The enum value is converted to a number through GetDuration.
            Duration = duration.GetDuration();
            return this;
        }

        public PopupData SetTitle(string title)
        {
            CustomTitle = title;
            // Both forms are filled: the raw title and a localized dynamic label that takes the
            // title as its argument.
            LocalizedCustomTitle = Locale_Labels.DynamicLabel.WithArguments(title);
            return this;
        }
        public PopupData SetTitle(LocalizedString title)
        {
            LocalizedCustomTitle = title;
            return this;
        }

        public PopupData SetOkButton(string buttonLabel = "Ok")
        {
            OkButtonLabel = buttonLabel;
            // The raw label takes the argument, but the localized label is set to the stock Ok
            // entry whatever text is passed.
            LocalizedOkButtonLabel = Locale_Buttons.Ok;
            return this;
        }
        public PopupData SetOkButton(LocalizedString buttonLabel)
        {
            LocalizedOkButtonLabel = buttonLabel;
            return this;
        }
        public PopupData PerformOnOk(Action onOk)
        {
            // Each call adds a handler, so calling it twice runs both on Ok.
            OnOk += onOk;
            return this;
        }
        
        
        public PopupData SetCancelButton(string buttonLabel = "Cancel", bool isDismiss = false)
        {
            CancelButtonLabel = buttonLabel;
            // As with SetOkButton, the localized label is the stock Cancel entry regardless of the
            // raw text.
            LocalizedCancelButtonLabel = Locale_Buttons.Cancel;
            DismissButton = isDismiss;
            return this;
        }
        public PopupData SetCancelButton(LocalizedString buttonLabel, bool isDismiss = false)
        {
            LocalizedCancelButtonLabel = buttonLabel;
            DismissButton = isDismiss;
            return this;
        }
        public PopupData SetDismissButton()
        {
            // Only the raw label is set; the localized cancel label keeps its previous value.
            CancelButtonLabel = "Dismiss";
            DismissButton = true;
            return this;
        }
        
        public PopupData SetYesNoButtons()
        {
            // Raw labels only, and DismissButton is left unchanged; SetLocaleYesNoButtons sets the
            // localized pair.
            OkButtonLabel = "Yes";
            CancelButtonLabel = "No";
            return this;
        }
        public PopupData SetLocaleYesNoButtons()
        {
            LocalizedOkButtonLabel = Locale_Buttons.Yes;
            LocalizedCancelButtonLabel = Locale_Buttons.No;
            return this;
        }
        public PopupData PerformOnCancel(Action onCancel)
        {
            // Adds to any cancel handlers already set rather than replacing them.
            OnCancel += onCancel;
            return this;
        }
        public PopupData SetMessageType(PopupMessageType type)
        {
            Type = type;
            return this;
        }

        public PopupData SetPosition(PopupPosition position)
        {
            Position = position;
            return this;
        }

        public PopupData SetVisualElement(VisualElement visualElement)
        {
            VisualElement = visualElement;
            return this;
        }
        
        public PopupData SetPrefab(GameObject prefab)
        {
            Prefab = prefab;
            return this;
        }

        public PopupData SetPriority(PopupPriority priority)
        {
            Priority = priority;
            return this;
        }
        
        public PopupData PerformOnOpened(Action onOpened)
        {
            // Adds to any handlers already set; the same applies to PerformOnClosed.
            OnOpened += onOpened;
            return this;
        }

        public PopupData PerformOnClosed(Action onClosed)
        {
            OnClosed += onClosed;
            return this;
        }
    }
}
