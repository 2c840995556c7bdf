// Stand-in for Unity's UnityEngine.AudioClip (audio module): sample data and format held in memory; nothing is played.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] m_Data = new float[0];
        int m_Channels = 1;
        int m_Frequency = 44100;

        public delegate void PCMReaderCallback(float[] data);

        public delegate void PCMSetPositionCallback(int position);

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => Create(name, lengthSamples, channels, frequency, stream, null, null);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
            => Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null);

        /// <summary>
        /// Unlike Unity, stream and the position callback are ignored here, and the reader
        /// callback, if given, is called once on the whole zeroed buffer at creation and never
        /// during playback.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0.");
            var clip = new AudioClip { name = name, m_Channels = channels, m_Frequency = frequency, m_Data = new float[lengthSamples * channels] };
            pcmreadercallback?.Invoke(clip.m_Data);
            return clip;
        }

        internal override void CopyAssetStateTo(Object copy)
        {
            var c = (AudioClip)copy;
            c.m_Data = (float[])m_Data.Clone();
            c.m_Channels = m_Channels;
            c.m_Frequency = m_Frequency;
        }

        public float length => m_Frequency > 0 ? (float)samples / m_Frequency : 0f;
        public int samples => m_Channels > 0 ? m_Data.Length / m_Channels : 0;
        public int channels => m_Channels;
        public int frequency => m_Frequency;
        public bool isReadyToPlay => true;
        /// <summary>
        /// These load properties are fixed, and LoadAudioData and UnloadAudioData only return true,
        /// where Unity follows the clip's import settings and load state.
        /// </summary>
        public AudioClipLoadType loadType => AudioClipLoadType.DecompressOnLoad;
        public bool preloadAudioData => true;
        public bool ambisonic => false;
        public bool loadInBackground => false;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;

        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;

        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length; i++)
                data[i] = m_Data.Length == 0 ? 0 : m_Data[(start + i) % m_Data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            int start = offsetSamples * m_Channels;
            for (int i = 0; i < data.Length && m_Data.Length > 0; i++)
                m_Data[(start + i) % m_Data.Length] = data[i];
            return true;
        }
    }

    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
}
