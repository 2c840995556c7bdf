/*
 * Builds a notification card: a header with an icon, a title, a timestamp and a close button, and
 * a message label below it. All child elements are created in the constructor. The init-only
 * properties then fill in the text, time and optional link from an object initializer. Inverted
 * swaps a style on the message element. The close button only raises OnClosed; hiding or removing
 * the card is left to whoever listens.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Components.Feedbacks.Label.TimeLabels;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Popup.Notification
{
    [UsedImplicitly]
    public class SimpleNotification : VisualElement
    {
        /// <summary>
        /// The colon is escaped so the custom DateTime format prints it literally, e.g. 14:05.
        /// </summary>
        private const string TimestampFormat = "HH\\:mm";
        
        private readonly VisualElement _infoIcon;
        private readonly StyledLabel _title;
        private readonly StyledLabel _timestamp;
        private readonly DateTimeStaticManipulator _timestampManipulator;
        private readonly IconButton _closeButton;
        private readonly StyledLabel _message;

        private readonly string _link;
        private readonly StyleEntryProperty _invertedStyle;
        
        public LocalizedString LocalizedTitle {
            init => _title.LocalizedText = value;
        }
        
        /// <summary>
        /// A null value keeps the constructor's default time, which is DateTime.Now at creation.
        /// </summary>
        public DateTime? LocalizedTimestamp {
            init {
                if (value is { } timestamp) {
                    _timestampManipulator.TimeStamp = timestamp;
                }
            }
        }
        
        public LocalizedString LocalizedMessage {
            init => _message.LocalizedText = value;
        }
        
        /// <summary>
        /// A null link leaves the message as plain text. Otherwise the message gets the link style,
        /// and clicking it opens the stored URL with Application.OpenURL.
        /// </summary>
        public string Link {
            init {
                if (value is null) return;
                
                _link = value;
                _message.AddClass(Style_SimpleNotification.Link);
                _message.RegisterCallback<ClickEvent>(OpenLink);
            }
        }
        
        public bool Inverted {
            get => _invertedStyle.StyleEntry is not null;
            set => _invertedStyle.StyleEntry = value ? Style_SimpleNotification.Inverted : null;
        }

        public event Action OnClosed;

        public SimpleNotification() {
            this
                .AddClass(Style_SimpleNotification.SimpleNotificationRoot)
                .AddChildren(
                    new VisualElement()
                        .AddClass(Style_SimpleNotification.Header)
                        .AddChildren(
                            _infoIcon = new VisualElement()
                                .AddClass(
                                    Style_Icon.IconRoot,
                                    Style_SimpleNotification.FeedbackIcon
                                ),
                            _title = new StyledLabelH3()
                                .AddClass(Style_SimpleNotification.Title),
                            _timestamp = new StyledLabelH3()
                                .AddClass(Style_SimpleNotification.Timestamp),
                            _closeButton = new IconButton()
                                .AddClass(Style_SimpleNotification.CloseButton)
                        ),
                    _message = new StyledLabelH4()
                        .AddClass(Style_SimpleNotification.Message)
                );
            
            // The inverted style is applied to the message element only, not to the whole card.
            _invertedStyle = new StyleEntryProperty(_message);

            _timestampManipulator = new() {
                TimeStamp = DateTime.Now,
                Format = TimestampFormat
            };
            _timestamp.WithManipulator(_timestampManipulator);
            
            // Clicking close only raises OnClosed. Without a subscriber the card stays open.
            _closeButton.clicked += () => OnClosed?.Invoke();
        }

        private void OpenLink(ClickEvent e) {
            Application.OpenURL(_link);
        }
    }
}
