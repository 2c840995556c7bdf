/*
 * Streams the application's audio output to a connected ISAR client through an
 * IsarCustomAudioSource. Once ISAR reports it is ready, the source is created, but only if Unity's
 * sample rate, channel count and buffer size are supported. The streaming flag is then read from
 * the General settings category when settings are available, and reread whenever that category
 * changes. Connection changes, settings changes and enable or disable of the component all feed
 * the same rule: the source is enabled only while streaming is on and a client is connected.
 * Unity's audio filter callback pushes each buffer while connected.
 */
#region

using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.Isar;
using UnityEngine;
using Zenject;

#endregion

namespace CalriNia.ARES.Runtime.Systems.IsarIntegration.Audio
{
    public class IsarAudioManager : MonoBehaviour
    {
        [Inject] private IsarPreparationMediator _isarPreparation;
        [Inject] private SettingsManager _settingsManager;

        private const string CATEGORY_NAME = "General";
        private const string STREAM_AUDIO_SETTING_KEY = "AudioStreaming";

        private bool _isAudioEnabled = true;
        private IsarCustomAudioSource _audioSource;

        /// <summary>
        /// Both conditions must hold: streaming allowed by settings and a client currently
        /// connected.
        /// </summary>
        private bool _isCanPushAudio => _isAudioEnabled && _clientConnect;

        private bool _clientConnect;

        private ICalnoDexSettingsProvider _settingsService;

        private void Start()
        {
            // ISAR Preparation logic
            if (_isarPreparation.IsarInitializedAndReady)
            {
                IsarPreparation_OnIsarInitializedAndReady();
            }
            else
            {
                // The handler unsubscribes itself, so Initialization runs only once.
                _isarPreparation.OnIsarInitializedAndReady += IsarPreparation_OnIsarInitializedAndReady;
            }

            // OnEnable may already have subscribed this handler; removing it first keeps a single
            // subscription.
            _isarPreparation.OnConnectionChanged -= IsarPreparation_SetConnectionStatus;
            _isarPreparation.OnConnectionChanged += IsarPreparation_SetConnectionStatus;
        }

        private void OnEnable()
        {
            if (_isarPreparation != null)
            {
                _isarPreparation.OnConnectionChanged -= IsarPreparation_SetConnectionStatus;
                _isarPreparation.OnConnectionChanged += IsarPreparation_SetConnectionStatus;
                // Re-reads the current status so a connection that changed while the component was
                // disabled is picked up.
                IsarPreparation_SetConnectionStatus(_isarPreparation.ConnectionStatus);
            }
        }

        private void IsarPreparation_OnIsarInitializedAndReady()
        {
            _isarPreparation.OnIsarInitializedAndReady -= IsarPreparation_OnIsarInitializedAndReady;
            Initialization();
        }

        private void IsarPreparation_SetConnectionStatus(IsarConnectionStatus connectionStatus)
        {
            _clientConnect = connectionStatus == IsarConnectionStatus.Connected;

            if (_audioSource != null)
            {
                _audioSource.SetEnabled(_isCanPushAudio);
            }
        }

        private void Initialization()
        {
            var audioSettings = AudioSettings.GetConfiguration();
            var sampleRate = audioSettings.sampleRate;
            var bufferSize = audioSettings.dspBufferSize;
            var speakerMode = audioSettings.speakerMode;
            
            // For example, a Stereo configuration is checked as two channels; if unsupported,
            // _audioSource stays null and every later path skips it.
            if (IsarCustomAudioSource.IsAudioSettingsSupported(sampleRate, SpeakerModeToNumChannels(speakerMode), bufferSize))
            {
                _audioSource = new IsarCustomAudioSource(sampleRate, bufferSize);
            }

            _settingsService = CalnoDex.ApplicationSettingsProvider;

            // If settings are already initialized, the event would not fire again, so the handler
            // is called directly.
            if (_settingsService.IsInitialized)
            {
                SettingsManager_SettingsInitialized();
                return;
            }

            _settingsManager.SettingsInitialized += SettingsManager_SettingsInitialized;
        }

        private void SettingsManager_SettingsInitialized()
        {
            _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;

            // Enables or disables the source only after the stored streaming flag is known; before
            // this the default of true applies.
            _isAudioEnabled = LoadAudioState();

            if (_audioSource != null)
            {
                _audioSource.SetEnabled(_isCanPushAudio);
            }

            _settingsService.SettingsDataChanged += SettingsService_SettingsDataChanged;
        }

        private bool LoadAudioState()
        {
            // Scans the General category for the streaming key and casts its value to bool; if the
            // key is absent, streaming defaults to on.
            var settings = _settingsService
                .GetParsedSettingsContainer(SettingsCategory.General.ToString())
                .Settings;

            foreach (var setting in settings)
            {
                if (setting.Key == STREAM_AUDIO_SETTING_KEY)
                {
                    return (bool)setting.Value;
                }
            }

            return true;
        }

        private void SettingsService_SettingsDataChanged(IParsedSettingsContainer container, bool isDirty)
        {
            // Only changes to the General category are considered; the dirty flag is not used.
            if (container.Category == SettingsCategory.General.ToString())
            {
                _isAudioEnabled = LoadAudioState();
                
                if (_audioSource != null)
                {
                    _audioSource.SetEnabled(_isCanPushAudio);
                }
            }
        }
        
        private void OnDisable()
        {
            if (_isarPreparation != null)
            {
                _isarPreparation.OnConnectionChanged -= IsarPreparation_SetConnectionStatus;
            }

            if (_audioSource != null)
            {
                _audioSource.SetEnabled(false);
            }
            
            // Clears the connection flag so OnAudioFilterRead stops pushing until OnEnable reads
            // the status again.
            _clientConnect = false;
        }

        private int SpeakerModeToNumChannels(AudioSpeakerMode mode)
        {
            switch (mode)
            {
                case AudioSpeakerMode.Mono:
                    return 1;
                case AudioSpeakerMode.Stereo:
                    return 2;
                case AudioSpeakerMode.Quad:
                    return 4;
                case AudioSpeakerMode.Surround:
                    // Unity's Surround mode maps to five channels, and 5.1 to six, because the
                    // subwoofer channel is counted.
                    return 5;
                case AudioSpeakerMode.Mode5point1:
                    return 6;
                case AudioSpeakerMode.Mode7point1:
                    return 8;
            }

            // Any mode not listed maps to zero channels, and that zero is what is passed to the
            // support check.
            return 0;
        }

        /// <summary>
        /// Unity calls this with each interleaved buffer of the audio chain; it checks only the
        /// connection here, and the settings flag reaches the source through SetEnabled.
        /// </summary>
        void OnAudioFilterRead(float[] data, int channels)
        {
            if (_clientConnect == false)
            {
                return;
            }
            
            if (_audioSource != null)
            {
                _audioSource.PushAudioData(data, channels);
            }
        }
        
        void OnApplicationQuit()
        {
            _clientConnect = false;
        }

        private void OnDestroy()
        {
            _clientConnect = false;

            if (_settingsService != null)
            {
                _settingsService.SettingsDataChanged -= SettingsService_SettingsDataChanged;
            }

            if (_audioSource != null)
            {
                // The source is disposed here.
                _audioSource.Dispose();
            }
        }
    }
}
