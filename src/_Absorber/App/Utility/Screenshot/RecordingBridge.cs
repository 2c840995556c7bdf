/*
 * Bridges recording and screenshot requests to an AVProRecorder, choosing output folders through
 * platform hooks and showing localized notification popups. Doozy command signals start and stop a
 * recording and switch the capture camera, while mute and unmute signals are relayed as a bool
 * UnityEvent. Capture and Stop share state: IsRecording, a running stopwatch for elapsed time, and
 * a prepared saved-file popup that appears only when Stop runs. Awake publishes the component as
 * the static Instance.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Utility.Platform;
using _Absorber.Infrastructure.Popup;
using Cysharp.Threading.Tasks;
using static Doozy.Runtime.Signals.StreamId;
using Plugins.Doozy.Runtime.SignalUtility;
using Plugins.UnityClientPlugins.AVProMovieCapture.Runtime.Utility;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;

namespace _Absorber.App.Utility.Screenshot
{
    [AbsLog(false)]
    public class RecordingBridge : SerializedMonoBehaviour, IRecorder
    {
        /// <summary>
        /// Set only in Awake. If several bridges exist, the last one to awake is the one exposed.
        /// </summary>
        public static RecordingBridge Instance { get; private set; } = null;
        
        [SerializeField]
        private UnityEvent<bool> _toggleAudioEvent = new();
        
        [SerializeField]
        private AVProRecorder recorder;

        /// <summary>
        /// Odin serializes this interface field, so the platform implementation can be chosen in
        /// the inspector.
        /// </summary>
        [OdinSerialize]
        private IPlatformFunctions _platformHooks;
        
        /// <summary>
        /// Created at the end of Capture, then shown and cleared by Stop. It is null while no
        /// recording is running.
        /// </summary>
        private IPopupData _recordingNotification;

        public bool IsRecording { get; private set; }
        
        /// <summary>
        /// Null outside a recording, so readers must check it before reading Elapsed.
        /// </summary>
        public System.Diagnostics.Stopwatch RecordingStopwatch { get; private set; }
        
        public event System.Action RecordingStarted;
        
        public event System.Action RecordingStopped;
        
        private SignalProcessor<CommandStream> _startProcessor = new(CommandStream.StartClientPipeRecording);
        
        private SignalProcessor<CommandStream> _stopProcessor = new(CommandStream.StopClientPipeRecording);
        
        private SignalProcessor<DataStream> _muteMicrophone = new(DataStream.MuteMicrophone);
        
        private SignalProcessor<DataStream> _unmuteMicrophone = new(DataStream.UnmuteMicrophone);
        
        private SignalProcessor<CommandStream, UnityEngine.Camera> _recordingCameraChanged = new (CommandStream.RecordingCameraRequest);

        private void Awake() => Instance = this;

        private void OnEnable()
        {
            _muteMicrophone.PingReceived += MuteMicrophone;
            _unmuteMicrophone.PingReceived += UnmuteMicrophone;
            
            _startProcessor.PingReceived += Capture;
            _stopProcessor.PingReceived += Stop;
            
            _recordingCameraChanged.DataReceived += OnRecordingCameraChanged;
        }

        private void OnDisable()
        {
            _muteMicrophone.PingReceived -= MuteMicrophone;
            _unmuteMicrophone.PingReceived -= UnmuteMicrophone;
            
            _startProcessor.PingReceived -= Capture;
            _stopProcessor.PingReceived -= Stop;
            
            _recordingCameraChanged.DataReceived -= OnRecordingCameraChanged;
        }

        public void Capture()
        {
            new NotificationPopup()
                .SetContent(Locale_Notifications.StartRecording)
                .SetDuration(PopupDuration.Short)
                .Show();
            
            // The directory is set on the recorder before Capture starts, so the file goes to the
            // video folder even after a screenshot switched it to the picture folder.
            var directory = _platformHooks.GetRecordingDirectory();
            recorder.SetRecordingDirectory(directory);
            recorder.Capture();
            
            var localized = Locale_Notifications.SavedFile;
            // The directory becomes the single argument of the saved-file message, with trailing
            // separators trimmed. For example, "C:/Rec/" becomes "C:/Rec".
            localized.Arguments = new List<object>(new string[] {directory.TrimEnd('/', '\\')});
            
            IsRecording = true;
            
            // A new stopwatch for each recording, so Elapsed counts from this call.
            RecordingStopwatch = new Stopwatch();
            RecordingStopwatch.Start();
            
            RecordingStarted?.Invoke();
            
            // Built here but not shown; Stop shows it when the recording ends.
            _recordingNotification = new NotificationPopup()
                .SetContent(localized)
                .SetDuration(PopupDuration.Short);
        }

        public async UniTask CaptureScreenshot(bool screenFlashEffect, Vector2 resolution)
        {
            var directory = _platformHooks.GetPictureDirectory();
            // Points the recorder at the picture directory. A later Capture sets the video
            // directory again before recording.
            recorder.SetRecordingDirectory(directory);
            await recorder.CaptureScreenshot(screenFlashEffect, resolution);

            // Waits one second after the capture finishes before the saved-file popup appears.
            await UniTask.Delay(1000);
             
            var localized = Locale_Notifications.SavedFile;
            localized.Arguments = new List<object>(new string[] { directory.TrimEnd('/', '\\') });

            new NotificationPopup()
                .SetContent(localized)
                .SetDuration(PopupDuration.Short)
                .Show();
        }

        /// <summary>
        /// Works even without a prior Capture: the popup and the stopwatch are null-checked, and
        /// IsRecording simply becomes false.
        /// </summary>
        public void Stop()
        {
            _recordingNotification
                ?.Show();
            
            recorder.Stop();
            
            IsRecording = false;
            
            RecordingStopwatch?.Stop();
            RecordingStopwatch = null;
            
            RecordingStopped?.Invoke();
            
            // Cleared so that a second Stop does not show the saved-file popup again.
            _recordingNotification = null;
        }
        
        private void MuteMicrophone()
        {
            _toggleAudioEvent.Invoke(true);
        }

        private void UnmuteMicrophone()
        {
            _toggleAudioEvent.Invoke(false);
        }

        private void OnRecordingCameraChanged(UnityEngine.Camera camera)
        {
            recorder.SwitchCaptureCamera(camera);
        }

        /// <summary>
        /// The logger is created on first use of Logger.
        /// </summary>
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger>  _loggerLazy = new(() => ZLog.GetLogger<RecordingBridge>());
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at SubsystemRegistration, when play starts and before any scene loads. It replaces
        /// an already-created lazy logger, so each play session builds a new one even when static
        /// fields persist from the previous session.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<RecordingBridge>());
            }
        }
    }
}
