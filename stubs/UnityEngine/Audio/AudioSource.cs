// Stand-in for Unity's UnityEngine.AudioSource (audio module): play state, time and settings kept as data; no sound is output.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        float m_StartedAt = -1f;
        bool m_Paused;
        float m_PausedTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public bool spatialize { get; set; }
        public bool spatializePostEffects { get; set; }
        public float panStereo { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float reverbZoneMix { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Elapsed => m_Paused ? m_PausedTime : (m_StartedAt < 0 ? 0 : (Time.time - m_StartedAt) * pitch);

        public bool isPlaying
        {
            get
            {
                if (m_StartedAt < 0 || m_Paused || clip == null) return false;
                return loop || Elapsed < clip.length;
            }
        }

        public bool isVirtual => false;

        public float time
        {
            get => clip == null || clip.length <= 0 ? 0f : (loop ? Elapsed % clip.length : System.Math.Min(Elapsed, clip.length));
            set => m_StartedAt = Time.time - value / System.Math.Max(0.0001f, pitch);
        }

        public int timeSamples
        {
            get => clip == null ? 0 : (int)(time * clip.frequency);
            set { if (clip != null) time = (float)value / clip.frequency; }
        }

        public void Play() { m_StartedAt = Time.time; m_Paused = false; }
        /// <summary>
        /// The delay is ignored and playback starts at once, while Unity starts the clip after that
        /// many samples.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { m_StartedAt = Time.time + delay; m_Paused = false; }
        /// <summary>
        /// The scheduled time is ignored and playback starts at once, while Unity starts the clip
        /// when AudioSettings.dspTime reaches that time.
        /// </summary>
        public void PlayScheduled(double time) => Play();
        public void SetScheduledStartTime(double time) { }
        public void SetScheduledEndTime(double time) { }
        public void Stop() { m_StartedAt = -1f; m_Paused = false; }
        public void Pause() { if (m_StartedAt >= 0 && !m_Paused) { m_PausedTime = Elapsed; m_Paused = true; } }
        public void UnPause() { if (m_Paused) { m_Paused = false; m_StartedAt = Time.time - m_PausedTime / System.Math.Max(0.0001f, pitch); } }
        /// <summary>
        /// Does nothing here, and nothing is heard or tracked, while Unity plays the clip once
        /// without replacing the source's clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

        /// <summary>
        /// Always fills the array with zeros, while Unity copies in the samples the source is
        /// currently outputting.
        /// </summary>
        public void GetOutputData(float[] samples, int channel) { System.Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { System.Array.Clear(samples, 0, samples.Length); }
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { }
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => AnimationCurve.Constant(0, 1, 1);
        public bool SetSpatializerFloat(int index, float value) => false;
        public bool GetSpatializerFloat(int index, out float value) { value = 0; return false; }
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

    public enum AudioSourceCurveType { CustomRolloff = 0, SpatialBlend = 1, ReverbZoneMix = 2, Spread = 3 }

    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
}
