/*
 * Shows a fixed DateTime through the static template, and setting TimeStamp re-renders the label.
 */
using System;
using UnityEngine.Localization;

namespace _Absorber.AppUI.Components.Feedbacks.Label.TimeLabels
{
    public class DateTimeStaticManipulator : DateTimeManipulator
    {
        #region Private Fields

        #region Backing Fields

        private DateTime _timeStamp;

        #endregion

        #endregion

        #region Properties

        protected override LocalizedString TemplateString { get; } = Locale_Dynamic.DateTimeStatic;

        public DateTime TimeStamp
        {
            get => _timeStamp;
            set
            {
                _timeStamp = value;
                Refresh();
            }
        }

        #endregion

        #region Protected Overrides

        /// <summary>
        /// The inherited default "D" gives the current culture's long date pattern, with no time of
        /// day.
        /// </summary>
        protected override string CalculateTimestamp() => TimeStamp.ToString(Format);

        #endregion
    }
}
