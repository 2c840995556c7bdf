// Stand-in for Unity's UnityEngine.AudioSettings (audio module): output settings as data; dspTime follows the real clock.
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

        static AudioConfiguration s_Config = new AudioConfiguration { sampleRate = 48000, speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, numRealVoices = 32, numVirtualVoices = 512 };

        public static AudioSpeakerMode driverCapabilities => AudioSpeakerMode.Stereo;
        public static AudioSpeakerMode speakerMode { get => s_Config.speakerMode; set => s_Config.speakerMode = value; }
        public static double dspTime => Time.realtimeSinceStartupAsDouble;
        public static int outputSampleRate { get => s_Config.sampleRate; set => s_Config.sampleRate = value; }

        public static AudioConfiguration GetConfiguration() => s_Config;

        public static bool Reset(AudioConfiguration config)
        {
            s_Config = config;
            OnAudioConfigurationChanged?.Invoke(false);
            return true;
        }

        public static void GetDSPBufferSize(out int bufferLength, out int numBuffers)
        {
            bufferLength = s_Config.dspBufferSize;
            // The buffer count is always 4 here, whatever the configuration holds, while Unity
            // reports the count the audio system actually uses.
            numBuffers = 4;
        }
    }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int dspBufferSize;
        public int sampleRate;
        public int numRealVoices;
        public int numVirtualVoices;
    }
}
