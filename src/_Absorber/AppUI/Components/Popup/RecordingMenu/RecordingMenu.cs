/*
 * Builds a recording menu panel. It has a top row with a record button, a divider and an
 * elapsed-time label, followed by three disabled settings checkboxes. The record button's default
 * clicking is replaced by a toggle manipulator. Its toggle requests are only forwarded through
 * RecordingToggleRequested, so the menu never starts or stops recording itself. The owner reports
 * state back by assigning RecordingStopwatch, which feeds the timer label and sets the toggle
 * without raising a request.
 */
using System;
using System.Diagnostics;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Components.Button.Manipulators;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Components.Feedbacks.Label.TimeLabels;
using _Absorber.AppUI.Utility.Element;
using Doozy.Runtime.UIElements.Extensions;
using UnityEngine.UIElements;

// ReSharper disable ExplicitCallerInfoArgument

namespace _Absorber.AppUI.Components.Popup.RecordingMenu
{
    public class RecordingMenu : VisualElement
    {
        /// <summary>
        /// This is raised with the value the toggle manipulator requests; subscribers decide
        /// whether recording actually changes.
        /// </summary>
        public event Action<bool> RecordingToggleRequested;

        /// <summary>
        /// The backslashes escape the colons, as .NET custom TimeSpan format strings require; 1
        /// hour 5 minutes 9 seconds would print as 01:05:09.
        /// </summary>
        private const string TimerFormat = @"hh\:mm\:ss";
        private static readonly TimeSpan TimerRefreshRate = TimeSpan.FromSeconds(1);
        
        #region Fields

        private readonly IconButton _recordButton;
        private readonly ToggleManipulator _recordingManipulator;
        private readonly StyledLabel _timerLabel;
        private readonly DateTimeDeltaManipulator _timerManipulator;
        private readonly CheckBoxListViewElement _soundCheckbox;
        private readonly CheckBoxListViewElement _mouseCursorCheckbox;
        private readonly CheckBoxListViewElement _uiCheckbox;
        
        #endregion

        #region Properties

        /// <summary>
        /// The timer manipulator owns the stopwatch that the label reads elapsed time from. A
        /// non-null value shows the toggle as on and null shows it as off. SetValueWithoutNotify
        /// keeps this assignment from raising ToggleRequested, so setting the state never loops
        /// back into RecordingToggleRequested.
        /// </summary>
        public Stopwatch RecordingStopwatch
        {
            get => _timerManipulator.Stopwatch;
            set
            {
                _timerManipulator.Stopwatch = value;
                _recordingManipulator.SetValueWithoutNotify(value != null);
            }
        }

        #endregion

        #region Construction

        public RecordingMenu()
        {
            this
                .AddClass(Style_RecordingMenu.RecordingMenuRoot)
                .AddChildren(
                    new VisualElement()
                        .AddClass(Style_RecordingMenu.TopRow)
                        .AddChildren(
                            _recordButton = new IconButton()
                                .AddClass(Style_RecordingMenu.RecordButton),
                            new DividerElement(),
                            _timerLabel = new StyledLabelPlain()
                                .AddClass(Style_RecordingMenu.Timer)
                        ),
                    _soundCheckbox = new CheckBoxListViewElement
                        {
                            LocalizedText = Locale_Labels.Sound
                        }
                        .DisableElement()
                        .AddClass(
                            Style_RecordingMenu.SettingsCheckbox,
                            Style_Field.Row
                        ),
                    _mouseCursorCheckbox = new CheckBoxListViewElement
                        {
                            LocalizedText = Locale_Labels.MouseCursor
                        }
                        .DisableElement()
                        .AddClass(
                            Style_RecordingMenu.SettingsCheckbox,
                            Style_Field.Row
                        ),
                    _uiCheckbox = new CheckBoxListViewElement
                        {
                            LocalizedText = Locale_Labels.UI
                        }
                        .DisableElement()
                        .AddClass(
                            Style_RecordingMenu.SettingsCheckbox,
                            Style_Field.Row
                        )
                );
            
            // The stopwatch starts null, so the timer has nothing to measure until the owner
            // assigns RecordingStopwatch.
            _timerLabel
                .WithManipulator(_timerManipulator = new DateTimeDeltaManipulator
                {
                    RefreshRate = TimerRefreshRate,
                    Format = TimerFormat,
                    Stopwatch = null
                });
            
            // Clearing clickable drops the button's own click handling, so presses are handled
            // only by the toggle manipulator added next.
            _recordButton.clickable = null;
            _recordingManipulator = _recordButton.WithToggleManipulator(true);
            // The menu only forwards the requested value here; its shown state changes when
            // RecordingStopwatch is assigned.
            _recordingManipulator.ToggleRequested += value =>
            {
                RecordingToggleRequested?.Invoke(value);
            };
        }
        
        #endregion
    }
}
