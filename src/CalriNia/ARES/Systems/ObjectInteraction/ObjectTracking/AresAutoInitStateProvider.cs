/*
 * Watches VisionLib tracking updates for one named anchor and turns its auto-init setup text into
 * an AresAutoInitState, raising events only when that state changes. Activate subscribes to
 * TrackingManager.OnTrackingStates, and DeActivate unsubscribes and resets the stored state, so
 * events flow only between those two calls. Each update passes from the handler to
 * UpdateAutoInitLearningState, which parses the text and then calls OnAutoInitStateChanged. The
 * general change event fires on the calling thread, while the three per-state events and the
 * static IsLearning flag are handled in actions queued to the main thread.
 */
using System;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using Visometry.VisionLib.SDK.Core;
using Visometry.VisionLib.SDK.Core.API;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    internal class VisLibAutoInitStates
    {
        /// <summary>
        /// These literals must match the auto-init setup text exactly, because
        /// GetNewLearningStateFromString compares them with a case-sensitive switch.
        /// </summary>
        public const string INIT_INACTIVE  = "INACTIVE";
        public const string INIT_PREPARING = "PREPARING";
        public const string INIT_READY     = "READY";
    }

    public class AresAutoInitStateProvider
    {
        public event Action<AresAutoInitState> AutoInitStateChanged;

        public event Action LearningStateInactive;

        public event Action LearningStatePreparing;

        public event Action LearningStateReady;

        /// <summary>
        /// Holds the last state that was raised. DeActivate sets it to None, so after reactivation
        /// the first state received counts as a change again.
        /// </summary>
        private AresAutoInitState _activeAutoInitState;

        public AresAutoInitState ActiveState => _activeAutoInitState;

        public bool IsActive { get; private set; }

        public string TrackingTargetName;

        // Publicly accessible flag to check if currently in learning mode
        public static bool IsLearning
        {
            get => _isLearning;
            set => _isLearning = value;
        }

        /// <summary>
        /// This flag is static and so is shared by every instance. A Preparing state from any
        /// provider sets it, and a Ready state or the DeActivate of any active provider clears it.
        /// </summary>
        private static bool     _isLearning;
        public AresAutoInitStateProvider() { }

        public AresAutoInitStateProvider(string trackingTargetName) { TrackingTargetName = trackingTargetName; }
        
        public void Activate()
        {
            // The guard prevents a second subscription, which would make every update be handled
            // twice.
            if (!IsActive)
            {
                IsActive = true;

                TrackingManager.OnTrackingStates += TrackingManager_OnTrackingStates;
            }
        }

        public void DeActivate()
        {
            if (IsActive)
            {
                IsActive             = false;
                _isLearning          = false;
                _activeAutoInitState = AresAutoInitState.None;

                TrackingManager.OnTrackingStates -= TrackingManager_OnTrackingStates;
            }
        }

        private void TrackingManager_OnTrackingStates(TrackingState state)
        {
            // Only the first anchor with a matching name is used, and updates that lack it leave
            // the state unchanged.
            var targetObject = state.objects.FirstOrDefault(obj => obj.name == TrackingTargetName);

            if (targetObject == null)
            {
                return;
            }

            UpdateAutoInitLearningState(targetObject);
        }

        private void UpdateAutoInitLearningState(TrackingState.Anchor targetObject)
        {
            string              stateText         = targetObject._AutoInitSetupState;
            AresAutoInitState   newState          = GetNewLearningStateFromString(stateText);

            // A repeated state is ignored, and so is None, which is what unknown, null or empty
            // text maps to, so such text never clears the last known state. Example: Preparing,
            // Preparing, then Ready raises exactly two changes.
            if (_activeAutoInitState == newState || newState == AresAutoInitState.None)
            {
                return;
            }

            _activeAutoInitState = newState;

            OnAutoInitStateChanged(newState);
        }

        private AresAutoInitState GetNewLearningStateFromString(string stateText)
        {
            var result = AresAutoInitState.None;

            if (string.IsNullOrEmpty(stateText))
            {
                return result;
            }

            switch (stateText)
            {
                case VisLibAutoInitStates.INIT_INACTIVE:
                    result = AresAutoInitState.Inactive;
                    break;
                case VisLibAutoInitStates.INIT_PREPARING:
                    result = AresAutoInitState.Preparing;
                    break;
                case VisLibAutoInitStates.INIT_READY:
                    result = AresAutoInitState.Ready;
                    break;
            }

            return result;
        }
        
        private void OnAutoInitStateChanged(AresAutoInitState newState)
        {
            // Raised synchronously on the thread that delivered the tracking update, before the
            // queued per-state actions run on the main thread.
            AutoInitStateChanged?.Invoke(newState);
            switch (newState)
            {
                case AresAutoInitState.Inactive:
                    CalnoDex.EnqueueActionToMainThreadQueue(() => 
                    {
                        LearningStateInactive?.Invoke();
                    });
                    break;

                case AresAutoInitState.Preparing:
                    CalnoDex.EnqueueActionToMainThreadQueue(() => 
                    {
                        _isLearning = true;
                        LearningStatePreparing?.Invoke();
                    });
                    break;

                case AresAutoInitState.Ready:
                    CalnoDex.EnqueueActionToMainThreadQueue(() => 
                    {
                        _isLearning = false;
                        LearningStateReady?.Invoke();
                    });
                    break;
            }
        }
    }
}
