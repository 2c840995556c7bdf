// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.IsarCustomAudioSource (streaming SDK): audio pushed into the stream; with no stream it is dropped.
using System;

namespace CalriNia.Isar
{
    public class IsarCustomAudioSource : IDisposable
    {
        public IsarCustomAudioSource(int sampleRate, int bufferSize)
        {
            SampleRate = sampleRate;
            BufferSize = bufferSize;
        }

        public int SampleRate { get; }
        public int BufferSize { get; }
        public bool Enabled { get; private set; }

        /// <summary>Stereo or mono 16–48 kHz, as a streaming encoder takes it.</summary>
        public static bool IsAudioSettingsSupported(int sampleRate, int channels, int bufferSize) =>
            sampleRate >= 16000 && sampleRate <= 48000 && (channels == 1 || channels == 2) && bufferSize > 0;

        public void SetEnabled(bool enabled) => Enabled = enabled;

        public void PushAudioData(float[] data, int channels)
        {
        }

        public void Dispose() => Enabled = false;
    }
}
