/*
 * A label manipulator that shows a stopwatch's elapsed time with the time-span template and keeps
 * it ticking. On registration it starts a repeating scheduled item on the label. Its first run is
 * delayed so it lands on the next whole second of elapsed time. Each Refresh rewrites the text and
 * restarts the wait, and a null stopwatch pauses the item.
 */
using System;
using System.Diagnostics;
using _Absorber.AppUI.Builder.Elements.Locale;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using _Absorber.AppUI.Utility.Element;

namespace _Absorber.AppUI.Components.Feedbacks.Label.TimeLabels
{
    public class DateTimeDeltaManipulator : DateTimeManipulator
    {
        #region Backing Fields

        private Stopwatch _stopwatch = new();

        #endregion

        #region Private Fields

        private IVisualElementScheduledItem _ongoingRefresh;
        private TimeSpan _refreshRate;

        #endregion

        #region Constructors

        /// <summary>
        /// The inherited default "D" is a date format, not a time-span one; "c" is TimeSpan's own.
        /// </summary>
        public DateTimeDeltaManipulator() => Format = "c";

        #endregion

        #region Properties

        protected override LocalizedString TemplateString { get; } = Locale_Dynamic.DateTimeDelta;
        public TimeSpan RefreshRate
        {
            get => _refreshRate;
            set
            {
                _refreshRate = value;
                Refresh();
            }
        }

        public Stopwatch Stopwatch
        {
            get => _stopwatch;
            set
            {
                _stopwatch = value;
                Refresh();
            }
        }

        #endregion

        #region Protected Overrides

        protected override void RegisterCallbacksOnTarget()
        {
            base.RegisterCallbacksOnTarget();

            // For example, an elapsed time of 3.250 s gives 1 s − 250 ms = 750 ms, so the first
            // tick falls at 4.000 s. With no stopwatch the delay is null.
            TimeSpan? initialDelay = Stopwatch == null
                                         ? null
                                         : TimeSpan.FromSeconds(1) - TimeSpan.FromMilliseconds(Stopwatch.Elapsed.Milliseconds);

            // RealTarget is null when the target is not a LocalizedLabel, and then no item is
            // scheduled.
            _ongoingRefresh = RealTarget?.DelayTimespanRepeat(RefreshRate, Refresh, initialDelay);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            // Pausing stops further ticks. Dropping the reference makes ScheduleRefresh do nothing
            // until the manipulator is registered again.
            _ongoingRefresh?.Pause();
            _ongoingRefresh = null;
        }

        protected override void Refresh()
        {
            base.Refresh();
            ScheduleRefresh();
        }

        protected override string CalculateTimestamp()
        {
            TimeSpan delta = Stopwatch?.Elapsed ?? TimeSpan.Zero;
            // With the "c" format, 65.5 s renders as 00:01:05.5000000; with no stopwatch it
            // renders zero.
            return delta.ToString(Format);
        }

        #endregion

        #region Private Methods

        private void ScheduleRefresh()
        {
            // A running stopwatch restarts the RefreshRate wait after each refresh; without one
            // the ticking pauses.
            if (Stopwatch != null)
                _ongoingRefresh?.StopAndDelayTimespan(RefreshRate);
            else
                _ongoingRefresh?.Pause();
        }

        #endregion
    }
}
