/*
 * Drives a RockVR video capture that uses a dedicated camera. The camera stays off until recording
 * starts, the capture is then configured with fixed settings and pointed at a temporary folder. A
 * coroutine on the RockVR controller copies its status into CaptureStatus each frame and raises
 * CapturingStatusChanged on every change. Stopping redirects output to the save folder, waits for
 * that copied status to reach Finish, turns the camera off and deletes the temporary folder. A
 * running recording is also stopped when the current assembly switches, all assembly files are
 * deleted, or the component is destroyed; it additionally relays the automatic screenshot toggle
 * to a ScreenshotRecorder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Recording.Screenshot;
using CalriNia.Assembly.Utilities;
using RockVR.Common;
using RockVR.Video;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.Assembly.Recording.Video
{
    /// <summary>
    /// Sets up the video capturing using RockVR.<br/>
    /// This encapsulates all the logic for video recording using RockVR.
    /// </summary>
    [Obsolete("The RockVR video recording approach started to be very inperformat in 2024.0 release,so this controller was deactivated and marked as obsolete.")]
    public class VideoRecordingController : MonoBehaviour
    {
        /// <summary>
        /// The sender is always this component and the argument is the new status.
        /// </summary>
        public event EventHandler<VideoCaptureCtrlBase.StatusType> CapturingStatusChanged;
        /// <summary>
        /// Raised only when the screenshot setting actually changes.
        /// </summary>
        public event EventHandler<bool> ScreenshotSettingChanged;

        #region Video Capture / Dedicated Camera Setup

        #region Fields and Properties

        private const string TMP_DIRECTORY_NAME = "tmp";

        /// <summary>
        /// Starts at Finish so a recording can be started before any polling has run. Only UpdateUI
        /// changes it afterwards.
        /// </summary>
        [field: SerializeField, Space]
        internal VideoCaptureCtrlBase.StatusType CaptureStatus { get; private set; } = VideoCaptureCtrlBase.StatusType.Finish;

        /// <summary>
        /// Set when a start is requested and cleared when a stop is requested, independently of the
        /// status RockVR reports.
        /// </summary>
        [field: SerializeField]
        public bool IsCapturing { get; private set; }
        /// <summary>
        /// True only while this controller considers itself capturing and the copied status is
        /// Pause.
        /// </summary>
        internal bool IsPaused => IsCapturing && CaptureStatus == VideoCaptureCtrlBase.StatusType.Pause;

        [SerializeField]
        private AssemblyImporter _assemblyImporter;
        [SerializeField, FormerlySerializedAs("_screenRecorder")]
        private ScreenshotRecorder screenshotRecorder;
        private VideoCaptureBase _videoCapture;
        private string _saveDirectory;
        private string _tmpDirectory;

        /// <summary>
        /// A new recording may start only once the previous one has finished, or when the status is
        /// Empty.
        /// </summary>
        internal bool CanStartRecording
        {
            get
            {
                var currentStatus = CaptureStatus;

                return currentStatus == VideoCaptureCtrlBase.StatusType.Finish
                    || currentStatus == VideoCaptureCtrlBase.StatusType.Empty;
            }
        }

        internal bool CanPauseRecording => CaptureStatus == VideoCaptureCtrlBase.StatusType.Capturing;
        internal bool CanContinueRecording => IsPaused;

        /// <summary>
        /// Stopping is allowed from Capturing or Pause, but not while the output is still
        /// processing.
        /// </summary>
        internal bool CanStopRecording
        {
            get
            {
                var currentStatus = CaptureStatus;

                return currentStatus == VideoCaptureCtrlBase.StatusType.Capturing
                    || currentStatus == VideoCaptureCtrlBase.StatusType.Pause;
            }
        }

        /// <summary>
        /// Opening the folder is blocked only while RockVR is processing the output.
        /// </summary>
        internal bool CanOpenSaveDirectory => CaptureStatus != VideoCaptureCtrlBase.StatusType.Processing;

        #endregion

        #region Initialization

        private void Awake()
        {
            // Both events use StopCapturingIfUsed; OnDestroy removes them again.
            AppManager.CurrentAssemblySwitched += StopCapturingIfUsed;
            AssemblyImporter.OnAllAssemblyFilesDeleted += StopCapturingIfUsed;
        }

        private void Start()
        {
            // Without a dedicated camera, Start logs the error and skips switching the camera off.
            if (_captureCamera == null)
            {
                Debug.LogError($"You need to assign the Dedicated Capturing Camera in the Inspector!", gameObject);
                return;
            }

            // The camera stays disabled until StartRecordingAsync turns it on.
            SetDedicatedCapturingCameraState(false);
        }

        #endregion

        #region Screenshots

        public void UpdateAutomaticScreenshotSetting(bool value)
        {
            if (!screenshotRecorder)
            {
                Debug.LogError("ScreenRecorder is not set! The screenshot capturing won't work.", this);
                return;
            }

            // An unchanged value returns early, so ScreenshotSettingChanged fires only on a real
            // change.
            if (screenshotRecorder.DoAutoScreenshots == value)
            {
                return;
            }

            screenshotRecorder.DoAutoScreenshots = value;

            OnScreenshotSettingChanged(value);
        }

        private void OnScreenshotSettingChanged(bool newState)
        {
            ScreenshotSettingChanged?.Invoke(this, newState);
        }

        #endregion
        #region UI

        /// <summary>
        /// Uses the same test as CanStartRecording: Finish or Empty.
        /// </summary>
        public bool IsReadyToRecord
        {
            get
            {
                var currentStatus = CaptureStatus;

                return currentStatus == VideoCaptureCtrlBase.StatusType.Finish
                    || currentStatus == VideoCaptureCtrlBase.StatusType.Empty;
            }
        }

        /// <summary>
        /// True while a polling coroutine handle is held.
        /// </summary>
        public bool IsCheckingForUpdates => _uiUpdaterRoutine != null;
        private Coroutine _uiUpdaterRoutine;

        /// <summary>
        /// Polls the RockVR status once per frame. The loop ends when the controller disappears, or
        /// when the status reaches Finish, in which case the handle is cleared first.
        /// </summary>
        private System.Collections.IEnumerator UpdateUI()
        {
            while (RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance != null)
            {
                var newStatus = RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance.status;

                if (CaptureStatus != newStatus)
                {
                    CaptureStatus = newStatus;

                    OnCapturingStatusChanged(this, newStatus);

                    if (CaptureStatus == VideoCaptureCtrlBase.StatusType.Finish)
                    {
                        // With the handle cleared, IsCheckingForUpdates becomes false, and the
                        // next start launches a fresh coroutine.
                        _uiUpdaterRoutine = null;
                        yield break;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// The sender argument is not used; the event always reports this component.
        /// </summary>
        private void OnCapturingStatusChanged(VideoRecordingController videoRecordingUI, RockVR.Video.VideoCaptureCtrlBase.StatusType newStatus)
        {
            CapturingStatusChanged?.Invoke(this, newStatus);
        }

        /// <summary>
        /// Maps each RockVR status to display text. Any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal string GetStatusText(VideoCaptureCtrlBase.StatusType status)
        {
            // https://github.com/RockVR/UnityVideoCapturePro/blob/master/docs/vcp_en.md#the-name-of-the-module-asset
            switch (status)
            {
                case VideoCaptureCtrlBase.StatusType.Empty:
                    return "Ready to record";

                case VideoCaptureCtrlBase.StatusType.Capturing:
                    return "Recording...";

                case VideoCaptureCtrlBase.StatusType.Pause:
                    return "Recording paused";

                case VideoCaptureCtrlBase.StatusType.Processing:
                    return "Processing...";

                case VideoCaptureCtrlBase.StatusType.Finish:
                    return "Finished recording";

                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }
        }

        #endregion

        #endregion

        #region Video Capture Actions

        #region Directories
        public static string TemporaryFilesDirectory { get; private set; }
        #endregion
        #region Start Recording
        /// <summary>
        /// Runs as async void, so callers do not wait for setup to finish. Task.Yield hands control
        /// back before the camera-dependent setup continues.
        /// </summary>
        internal async void StartRecordingAsync()
        {
            SetDedicatedCapturingCameraState(true);

            await Task.Yield();

            // The coroutine runs on the RockVR controller, so it has to be stopped there and not
            // on this component.
            if (IsCheckingForUpdates)
            {
                if (RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance != null)
                    RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance.StopCoroutine(_uiUpdaterRoutine);
                _uiUpdaterRoutine = null;
            }

            _uiUpdaterRoutine = RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance.StartCoroutine(UpdateUI());

            InitializeDirectories();

            // Only the first capture in the controller is used and configured; the list must
            // contain at least one entry.
            _videoCapture = RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance.videoCaptures[0];
            // _videoCapture has to be assigned before this call, because SetupVideoCapture calls
            // SetSaveDirectory, which writes to that field.
            SetupVideoCapture(_videoCapture, _tmpDirectory);

            RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance.StartCapture();
            IsCapturing = true;
        }

        /// <summary>
        /// Forwards to the RockVR controller; the resulting status change reaches this component
        /// through UpdateUI.
        /// </summary>
        internal void ToggleCapture()
        {
            RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance.ToggleCapture();
        }

        #endregion

        #region Stop Recording
        internal async void StopCaptureAsync()
        {
            try
            {
                // The output is redirected to the save folder before the capture stops.
                SetSaveDirectory(_saveDirectory);

                IsCapturing = false;

                RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance.StopCapture();

                // This wait completes only if UpdateUI is still copying the status, since nothing
                // else sets CaptureStatus.
                await UniTask.WaitUntil(() => CaptureStatus == VideoCaptureCtrlBase.StatusType.Finish);

                SetDedicatedCapturingCameraState(false);

                // Not awaited; the temporary folder is deleted in the background.
                CleanupProcessingFolderAsync();
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Could not Stop the current Video Capture:\n{e.AggregateMessages()}");
            }
        }

        /// <summary>
        /// Adapts the assembly-switch event's signature to the parameterless overload.
        /// </summary>
        private void StopCapturingIfUsed(AppManager.AssemblyImportArgs assemblyImportArgs)
        {
            StopCapturingIfUsed();
        }

        private void StopCapturingIfUsed()
        {
            // Stops only when a temporary folder has been set and a capture is flagged as running.
            if (!string.IsNullOrEmpty(_tmpDirectory) && IsCapturing)
            {
                StopCaptureAsync();
            }
        }

        /// <summary>
        /// Waits until the controller is gone or reports Finish, then recursively deletes the
        /// folder path read at that moment. Failures, such as a null path or files still in use,
        /// are only logged.
        /// </summary>
        private async void CleanupProcessingFolderAsync()
        {
            // Waiting until the co-routine is shutdown:
            await UniTask.WaitUntil(() => RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance == null
                                       || RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance.status ==
                                       VideoCaptureCtrlBase.StatusType.Finish);

            var tmpDirectory = _tmpDirectory;

            try
            {
                Directory.Delete(tmpDirectory, true);
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"Could not Cleanup the temporary Video directory:\n{ex.AggregateMessages()}");
            }
        }
        #endregion
        #endregion

        #region Open Save Directory

        internal void OpenRecordingsFolder()
        {
            if (string.IsNullOrEmpty(_saveDirectory))
            {
                InitializeDirectories();
            }

            // UseShellExecute with the "open" verb passes the folder path to the operating system
            // shell, which opens it in the default file browser.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = _saveDirectory,
                UseShellExecute = true,
                Verb = "open",
            });
        }

        #endregion

        #region Utility

        /// <summary>
        /// Fixed settings: local mode, normal format, medium quality, 1× anti-aliasing, 30 fps,
        /// 1440p, dedicated camera. The output then goes to the processing folder.
        /// </summary>
        private void SetupVideoCapture(VideoCaptureBase videoCapture, string processingDirectory)
        {
            videoCapture.mode = VideoCaptureBase.ModeType.LOCAL;
            videoCapture.format = VideoCaptureBase.FormatType.NORMAL;
            videoCapture.encodeQuality = VideoCaptureBase.EncodeQualityType.Medium;
            videoCapture._antiAliasing = VideoCaptureBase.AntiAliasingType._1;
            videoCapture._targetFramerate = VideoCaptureBase.TargetFramerateType._30;
            videoCapture.isDedicated = true;
            videoCapture.frameSize = VideoCaptureBase.FrameSizeType._1440p;

            SetSaveDirectory(processingDirectory);
        }

        private void InitializeDirectories()
        {
        }

        #region Dedicated Capturing Camera

        [SerializeField]
        Camera _captureCamera;

        /// <summary>
        /// The null check lets start and stop run even when no camera is assigned.
        /// </summary>
        private void SetDedicatedCapturingCameraState(bool newState)
        {
            if (_captureCamera == null)
            {
                return;
            }

            _captureCamera.enabled = newState;
        }

        #endregion
        /// <summary>
        /// Does nothing when no RockVR controller exists. Otherwise it sets the custom folder on
        /// the capture and also on the static PathConfig.saveFolder.
        /// </summary>
        private void SetSaveDirectory(string directoryPath)
        {
            if(RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance == null)
                return;

            _videoCapture.customPath = true;
            _videoCapture.customPathFolder = directoryPath;
            PathConfig.saveFolder = directoryPath;
        }

        private void OnDestroy()
        {
            // Stops the polling coroutine in the same way StartRecordingAsync does.
            if (IsCheckingForUpdates)
            {
                if (RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance != null)
                    RockVR.Common.Singleton<VideoCaptureCtrlBase>.instance.StopCoroutine(_uiUpdaterRoutine);
                _uiUpdaterRoutine = null;
            }

            // A capture is stopped only if the temporary folder still exists on disk.
            if (!string.IsNullOrEmpty(_tmpDirectory) && Directory.Exists(_tmpDirectory))
            {
                StopCaptureAsync();
            }

            // Any exception while removing the handlers is logged instead of thrown.
            try
            {
                AppManager.CurrentAssemblySwitched -= StopCapturingIfUsed;
                AssemblyImporter.OnAllAssemblyFilesDeleted -= StopCapturingIfUsed;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Could not unsubscribe all Video Recording Events..\n{e.AggregateMessages()}");
            }
        }

        #endregion
    }
}
