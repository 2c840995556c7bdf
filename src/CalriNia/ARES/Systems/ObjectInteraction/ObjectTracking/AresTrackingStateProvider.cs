/*
 * Follows the VisionLib tracking status of one named anchor and republishes it as an
 * AresTrackingState, with one event for each state. Activate subscribes to both the tracking-state
 * and tracker-initialized events of TrackingManager, and DeActivate removes both subscriptions and
 * resets the state to None. Each update is matched against the target name and parsed from its
 * state text. Only when the result differs from the stored state is it passed to
 * OnTrackingStateChanged. That method queues the general change event and the matching specific
 * event to the main thread instead of raising them on the tracking callback.
 */
using System;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using Visometry.VisionLib.SDK.Core;
using Visometry.VisionLib.SDK.Core.API;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class VisLibTrackingStates
    {
        /// <summary>
        /// These lowercase state texts are compared exactly by GetNewTrackingStateFromString, and
        /// any other text, including null, maps to None.
        /// </summary>
        public const string TRACKING_TRACKED  = "tracked";
        public const string TRACKING_LOST     = "lost";
        public const string TRACKING_CRITICAL = "critical";
    }

    public class AresTrackingStateProvider
    {
        public event Action<AresTrackingState> TrackingStateChanged;

        public event Action TrackingStateLost;

        public event Action TrackingStateTracking;

        public event Action TrackingStateCritical;

        public event Action TrackingStateError;

        public event Action TrackerInitialized;

        private AresTrackingState _activeTrackingState;

        public AresTrackingState ActiveState => _activeTrackingState;

        public bool IsActive { get; private set; }

        public string TrackingTargetName;

        /// <summary>
        /// The parameterless constructor uses this name, so that instance follows an anchor called
        /// TrackedObject.
        /// </summary>
        public const string DEFAULT_TRACKING_TARGETNAME = "TrackedObject";

        /// <summary>
        /// Reports None while the provider is inactive. IsLost and IsCritical read the field
        /// directly, and DeActivate also resets that field to None.
        /// </summary>
        public  AresTrackingState ActiveTrackingState => !IsActive ? AresTrackingState.None : _activeTrackingState;
        public bool               IsLost               => _activeTrackingState == AresTrackingState.Lost;
        public bool               IsCritical           => _activeTrackingState == AresTrackingState.Critical;

        public AresTrackingStateProvider()
        {
            TrackingTargetName = DEFAULT_TRACKING_TARGETNAME;
        }

        public AresTrackingStateProvider(string trackingTargetName)
        {
            TrackingTargetName = trackingTargetName;
        }
        
        public void Activate()
        {
            if (IsActive)
            {
                return;
            }

            IsActive = true;

            TrackingManager.OnTrackingStates += TrackingManager_OnTrackingStates;
            TrackingManager.OnTrackerInitialized += TrackingManager_OnTrackerInitialized;
        }

        public void DeActivate()
        {
            if (!IsActive)
            {
                return;
            }

            IsActive = false;
            _activeTrackingState = AresTrackingState.None;

            TrackingManager.OnTrackingStates -= TrackingManager_OnTrackingStates;
            TrackingManager.OnTrackerInitialized -= TrackingManager_OnTrackerInitialized;
        }

        private void TrackingManager_OnTrackerInitialized()
        {
            // Forwarded directly on the calling thread, unlike the state events, which are queued
            // to the main thread.
            TrackerInitialized?.Invoke();
        }

        private void TrackingManager_OnTrackingStates(TrackingState state)
        {
            // The first anchor whose name equals TrackingTargetName is used. Updates that lack it
            // are skipped, so the last state persists.
            var targetObject = state.objects.FirstOrDefault(obj => obj.name == TrackingTargetName);

            if (targetObject == null)
            {
                return;
            }

            UpdateTrackingState(targetObject);
        }

        private void UpdateTrackingState(TrackingState.Anchor targetObject)
        {
            string              stateText         = targetObject.state;
            AresTrackingState   newState          = GetNewTrackingStateFromString(stateText);

            // Ignoring None means unrecognised text never overwrites a known state, and ignoring
            // repeats means that steady status raises nothing. Example: starting from None, the
            // texts lost, lost, tracked raise Lost and then Tracked, two changes in all.
            if (_activeTrackingState == newState || newState == AresTrackingState.None)
            {
                return;
            }

            _activeTrackingState = newState;

            OnTrackingStateChanged(newState);
        }

        private AresTrackingState GetNewTrackingStateFromString(string stateText)
        {
            var result = AresTrackingState.None;

            switch (stateText)
            {
                case VisLibTrackingStates.TRACKING_LOST:
                    result = AresTrackingState.Lost;
                    break;

                case VisLibTrackingStates.TRACKING_TRACKED:
                    result = AresTrackingState.Tracked;
                    break;

                case VisLibTrackingStates.TRACKING_CRITICAL:
                    result = AresTrackingState.Critical;
                    break;
            }

            return result;
        }

        private void OnTrackingStateChanged(AresTrackingState newState)
        {
            // The lambda captures newState, so the queued call reports the value of this change
            // even if the field changes again before the queue runs.
            CalnoDex.EnqueueActionToMainThreadQueue(() => 
                                                                {
                                                                    TrackingStateChanged?.Invoke(newState); 
                                                                });

            switch (newState)
            {
                case AresTrackingState.Lost:
                    InvokeAction(TrackingStateLost);
                    break;

                case AresTrackingState.Tracked:
                    InvokeAction(TrackingStateTracking);
                    break;

                case AresTrackingState.Critical:
                    InvokeAction(TrackingStateCritical);
                    break;

                case AresTrackingState.Error:
                    InvokeAction(TrackingStateError);
                    break;
            }
        }

        /// <summary>
        /// The delegate is read when InvokeAction is called, so handlers added to the event after
        /// that point do not run for this change. The null check happens later, on the main thread.
        /// </summary>
        private void InvokeAction(Action action)
        {
            CalnoDex.EnqueueActionToMainThreadQueue(() => { action?.Invoke(); });
        }
    }
}
