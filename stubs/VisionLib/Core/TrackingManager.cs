// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.TrackingManager (model tracking SDK): the native tracking library is not present and no licence is valid, so tracking never starts.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Visometry.VisionLib.SDK.Core.API;
using Visometry.VisionLib.SDK.Core.API.Native;
using Visometry.VisionLib.SDK.Core.Details;

namespace Visometry.VisionLib.SDK.Core
{
    public class TrackingManager : MonoBehaviour
    {
        internal const string NotAvailable = "VisionLib is not available: the native vlSDK library is missing and no license is valid.";

        public delegate void TrackerEventAction();

        public static event TrackerEventAction OnTrackerInitializing;
        public static event TrackerEventAction OnTrackerInitialized;
        public static event TrackerEventAction OnTrackerRunning;
        public static event TrackerEventAction OnTrackerPaused;
        public static event TrackerEventAction OnTrackerStopped;
        public static event TrackerEventAction OnTrackerResetSoft;
        public static event TrackerEventAction OnTrackerResetHard;
        public static event Action<TrackingState> OnTrackingStates;

        private static readonly Dictionary<string, AnchorTransformEvents> AnchorEvents = new Dictionary<string, AnchorTransformEvents>();
        private static TrackingManager _instance;

        public VLSDK.LogLevel logLevel = VLSDK.LogLevel.Warning;
        public LicenseFile licenseFile = new LicenseFile();

        public static TrackingManager Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<TrackingManager>();
                return _instance;
            }
        }

        public Worker Worker { get; } = new Worker();

        protected virtual void Awake()
        {
            if (_instance == null) _instance = this;
        }

        public static AnchorTransformEvents AnchorTransform(string anchorName)
        {
            if (!AnchorEvents.TryGetValue(anchorName, out var events))
            {
                events = new AnchorTransformEvents();
                AnchorEvents[anchorName] = events;
            }
            return events;
        }

        /// <summary>Awaits a command and logs its failure instead of throwing.</summary>
        public static async void CatchCommandErrors(Task task, MonoBehaviour caller = null)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                LogHelper.LogException(e, caller);
            }
        }

        /// <summary>
        /// Always false here because tracking never starts, while in VisionLib it is true while a
        /// tracker runs.
        /// </summary>
        public bool GetTrackingRunning() => false;

        /// <summary>Would start the tracker with a configuration; without the native library and a valid licence it reports the failure and stays stopped.</summary>
        public void StartTracking(string configurationPath)
        {
            LogHelper.LogError(NotAvailable + " Cannot start '" + configurationPath + "'.", this);
            OnTrackerStopped?.Invoke();
        }

        /// <summary>
        /// Stop, pause and resume do nothing here, while in VisionLib they act on the running
        /// tracker.
        /// </summary>
        public void StopTracking()
        {
        }

        public void PauseTracking()
        {
        }

        public void ResumeTracking()
        {
        }
    }
}
