/*
 * Shows one RSS feed as a menu row: an enable toggle, an availability indicator, a name label, and
 * edit and delete buttons that are created disabled. Assigning EntryData refreshes every part
 * without raising events. User actions raise events that carry copies of the current data. A
 * toggle change sends a copy with IsEnabled set to the new value, but the stored data keeps its
 * old IsEnabled until EntryData is assigned again.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Toggle;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using Doozy.Runtime.UIElements.Extensions;
using UnityEngine.UIElements;

// ReSharper disable ExplicitCallerInfoArgument

namespace _Absorber.AppUI.Components.Popup.RssMenu
{
    public class RssMenuEntry : VisualElement
    {
        public event Action<RssMenuEntryData> OnEntryStatusChanged;
        public event Action<RssMenuEntryData> OnEntryEditRequested;
        public event Action<RssMenuEntryData> OnEntryDeleteRequested;
        
        #region Fields

        private RssMenuEntryData _entryData;
        private readonly TextToggle _enableFeedToggle;
        private readonly VisualElement _availableFeedback;
        private readonly StyledLabelPlain _feedNameLabel;
        private readonly IconButton _editFeedButton;
        private readonly IconButton _deleteFeedButton;
        
        /// <summary>
        /// This drives a style entry on the availability indicator, switched by EntryData according
        /// to IsAvailable.
        /// </summary>
        private readonly StyleEntryProperty _feedbackEnabledProperty;

        #endregion

        #region Properties

        public RssMenuEntryData EntryData
        {
            get => _entryData;
            set
            {
                _entryData = value;

                // The toggle shows on only when the feed is both available and enabled; for
                // example, IsAvailable false with IsEnabled true shows off. Setting it without
                // notify keeps an assignment from raising OnEntryStatusChanged.
                _enableFeedToggle.SetValueWithoutNotify(value is { IsAvailable: true, IsEnabled: true });
                // An unavailable feed cannot be toggled by the user.
                _enableFeedToggle.SetEnabled(_entryData.IsAvailable);
                // The Enabled style is applied only for available feeds; null removes it.
                _feedbackEnabledProperty.StyleEntry = value.IsAvailable ? Style_RssMenuEntry.Enabled : null;
                _feedNameLabel.LocalizedText = Locale_Labels.RssMenuEntry.WithArguments(_entryData.Name);
            }
        }
        
        #endregion
        
        #region Construction
        
        public RssMenuEntry()
        {
            this
                .AddClass(Style_RssMenuEntry.RssMenuEntryRoot)
                .AddChildren(
                    _enableFeedToggle = new TextToggle()
                        .AddClass(Style_RssMenuEntry.EnabledToggle),
                    _availableFeedback = new VisualElement()
                        .AddClass(Style_RssMenuEntry.AvailableFeedback),
                    _feedNameLabel = new StyledLabelPlain()
                        .AddClass(Style_RssMenuEntry.NameLabel),
                    _editFeedButton = new IconButton()
                        .DisableElement()
                        .AddClass(
                            Style_RssMenuEntry.Action, 
                            Style_RssMenuEntry.ActionEdit
                        ),
                    _deleteFeedButton = new IconButton()
                        .DisableElement()
                        .AddClass(
                            Style_RssMenuEntry.Action, 
                            Style_RssMenuEntry.ActionDelete
                        )
                );
                
            _enableFeedToggle.RegisterValueChangedCallback(InvokeOnEntryStatusChanged);

            _feedbackEnabledProperty = new StyleEntryProperty(_availableFeedback);
      
            _editFeedButton.clicked += InvokeOnEntryEdit;
            _deleteFeedButton.clicked += InvokeOnEntryDelete;
        }
        
        #endregion
        
        #region Invocation
        
        /// <summary>
        /// With no subscriber, nothing happens. data is a copy of the struct, so setting IsEnabled
        /// on it leaves _entryData unchanged.
        /// </summary>
        private void InvokeOnEntryStatusChanged(ChangeEvent<bool> evt)
        {
            if (OnEntryStatusChanged is not { } callback) return;

            var data = EntryData;
            data.IsEnabled = evt.newValue;
            callback(data);
        }
        
        private void InvokeOnEntryEdit()
        {
            OnEntryEditRequested?.Invoke(EntryData);
        }

        private void InvokeOnEntryDelete()
        {
            OnEntryDeleteRequested?.Invoke(EntryData);
        }
        
        #endregion
    }
}
