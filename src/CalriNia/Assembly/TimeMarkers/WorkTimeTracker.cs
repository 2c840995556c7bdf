/*
 * Timestamps assembly steps between a Start and an End marker, so that per-step and total work
 * times can be read out. The constructor hooks part attach and detach events and modular step
 * confirm and undo events. Each event maps its step to a marker through the registry, then adds or
 * removes that marker. Every added entry stores the time since the previous one, measured on a
 * single shared clock field that removal rewinds. StartTracking has to run before attach and
 * detach events count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Training;
using CalriNia.Assembly.Training.Definitions;
using Sirenix.Serialization;
using UnityEngine;

namespace CalriNia.Assembly.TimeMarkers
{
    [Serializable]
    public class WorkTimeTracker : IWorkTimeTracker
    {
        [OdinSerialize]
        private readonly Dictionary<TimeMarker, WorkTime> _trackedMarkers = new Dictionary<TimeMarker, WorkTime>();

        private bool _isTrackingStarted;
        private DateTime _currentStartTime;

        private readonly TimeMarker _startTimeMarker = new TimeMarker(step: default, description: "Start");
        private readonly TimeMarker _endTimeMarker = new TimeMarker(step: default, description: "End");
        private TimeMarkerRegistry _timeMarkerRegistry;


        public WorkTimeTracker(TimeMarkerRegistry timeMarkerRegistry, ModularSystemManager modularSystemManager, AssemblyImportData assemblyImportData)
        {
            _timeMarkerRegistry = timeMarkerRegistry;

            AttachmentManager.AnyPartAttached += AttachmentManager_AnyPartAttached;
            AttachmentManager.AnyPartDetached += AttachmentManager_AnyPartDetached;
            modularSystemManager.OnStepConfirmed += ModularSystemManager_OnStepConfirmed;
            modularSystemManager.OnStepUndo += ModularSystemManager_OnStepUndo;
            assemblyImportData.ActiveTrainingChanged += AssemblyImportData_ActiveTrainingChanged;
        }

        #region Public Methods

        public void StartTracking()
        {
            _isTrackingStarted = true;
            _trackedMarkers.Clear();
            // Clearing the clock makes the Start entry record zero work time.
            _currentStartTime = default;
            TrackMarker(_startTimeMarker);
        }

        public void StopTracking()
        {
            // Calling this twice without StartTracking in between adds the End key again, which
            // Dictionary.Add rejects with an exception.
            TrackMarker(_endTimeMarker);
            _isTrackingStarted = false;
        }

        public WorkTime[] GetWorkTimes()
        {
            var array = _trackedMarkers.Values.ToArray();
            Array.Sort(array);

            // The entries are sorted by WorkTime's own comparison, and 1..^1 then drops the first
            // and last of them. With fewer than two entries the range is invalid and this throws.
            return array[1..^1];
        }

        public TimeSpan GetTotalWorkTime()
        {
            // Gives the span between the earliest and the latest StartTime. For example, Start at
            // 10:00:00 and End at 10:30:00 give 30 minutes. On an empty dictionary Min throws.
            var minStartTime = _trackedMarkers.Values.Min(time => time.StartTime);
            var maxStartTime = _trackedMarkers.Values.Max(time => time.StartTime);
            return maxStartTime - minStartTime;
        }

        #endregion

        #region Private Methods

        private void TrackMarker(TimeMarker marker)
        {
            // Work time counts from the previous entry. For example, a previous entry at 10:00:00
            // and this call at 10:00:05 give 5000 ms, logged as "5.00 s". While the clock is at
            // default, the work time is 0.
            var workTimeMs = _currentStartTime == default
                ? 0d
                : (DateTime.Now - _currentStartTime).TotalMilliseconds;

            _currentStartTime = DateTime.Now;

            // A marker that is already present throws here, because Add does not overwrite an
            // existing key.
            _trackedMarkers.Add(marker, new WorkTime()
            {
                StartTime = _currentStartTime,
                TimeMarker = marker,
                WorkTimeMs = workTimeMs
            });

            var description = marker.Step == null ? marker.Description : marker.Step.ToString();
            Debug.Log($"[TIME-MARKER-TRACKER] Started tracking " +
                      $"{description} at {_currentStartTime}, " +
                      $"work time: {workTimeMs / 1000:F2} s");
        }

        private void UntrackMarker(TimeMarker targetMarker)
        {
            if (targetMarker == null) return;

            // Removing a marker that isn't tracked does nothing. With no entries left, the clock
            // resets.
            _trackedMarkers.Remove(targetMarker);
            Debug.Log($"[TIME-MARKER-TRACKER] Stopped tracking {targetMarker.Description}");
            // Rewinds the clock to the latest remaining entry. For example, with entries at 10:00
            // and 10:02, removing the 10:02 one makes the next step count from 10:00.
            var mostRecentMarkerTime = _trackedMarkers.Count == 0
                ? default
                : _trackedMarkers.Values.Max(marker => marker.StartTime);
            _currentStartTime = mostRecentMarkerTime;
        }

        private void TryTrackStep(ITimeMarkableStep step)
        {
            var stepMarker = _timeMarkerRegistry.GetMarker(step);

            if (stepMarker != null)
            {
                TrackMarker(stepMarker);
            }
        }

        private void TryUntrackStep(ITimeMarkableStep step)
        {
            var stepMarker = _timeMarkerRegistry.GetMarker(step);

            if (stepMarker != null)
            {
                UntrackMarker(stepMarker);
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Confirm and undo of modular steps are handled whether or not tracking has started.
        /// </summary>
        private void ModularSystemManager_OnStepUndo(object sender, Step step)
        {
            TryUntrackStep(step.Data);
        }

        private void ModularSystemManager_OnStepConfirmed(object sender, Step step)
        {
            TryTrackStep(step.Data);
        }

        private void AttachmentManager_AnyPartDetached(AttachmentManager sender, Attachable attachable)
        {
            if (_isTrackingStarted)
            {
                TryUntrackStep(attachable);
            }
        }

        private void AttachmentManager_AnyPartAttached(AttachmentManager sender, Attachable attachable)
        {
            // Attaching only tracks while tracking is running, matching detach.
            if (_isTrackingStarted)
            {
                TryTrackStep(attachable);
            }
        }

        private void AssemblyImportData_ActiveTrainingChanged(TrainingFile trainingFile)
        {
            // Loads the new training's markers into the registry, which the step lookups above
            // read from.
            _timeMarkerRegistry.ImportTimeMarkers(trainingFile);
        }

        #endregion
    }
}
