// Stand-in for Unity's UnityEngine.Networking.DownloadHandlerAudioClip (web request module): makes an AudioClip from 16-bit PCM WAV data; other formats give a data error.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly AudioType m_Type;
        AudioClip m_Clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Type = audioType; }

        public DownloadHandlerAudioClip(Uri uri, AudioType audioType) { m_Type = audioType; }

        public AudioClip audioClip => m_Clip;
        public bool streamAudio { get; set; }
        public bool compressed { get; set; }

        /// <summary>
        /// Only 16-bit PCM WAV is decoded in this stub, whatever the AudioType, and streamAudio and
        /// compressed have no effect; Unity decodes the format the AudioType names, such as MP3 or
        /// Ogg Vorbis.
        /// </summary>
        internal override string ProcessBody(byte[] body, UnityWebRequest request)
        {
            if (request.result != UnityWebRequest.Result.Success) return null;
            if (body.Length < 44 || Encoding.ASCII.GetString(body, 0, 4) != "RIFF" || Encoding.ASCII.GetString(body, 8, 4) != "WAVE")
                return "Failed to decode audio data";
            int pos = 12, channels = 1, rate = 44100, bits = 16;
            while (pos + 8 <= body.Length)
            {
                string id = Encoding.ASCII.GetString(body, pos, 4);
                int size = BitConverter.ToInt32(body, pos + 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(body, pos + 10);
                    rate = BitConverter.ToInt32(body, pos + 12);
                    bits = BitConverter.ToInt16(body, pos + 22);
                }
                else if (id == "data")
                {
                    if (bits != 16) return "Failed to decode audio data";
                    int samples = Math.Min(size, body.Length - pos - 8) / 2;
                    var data = new float[samples];
                    for (int i = 0; i < samples; i++) data[i] = BitConverter.ToInt16(body, pos + 8 + i * 2) / 32768f;
                    m_Clip = AudioClip.Create("", Math.Max(1, samples / Math.Max(1, channels)), Math.Max(1, channels), rate, false);
                    m_Clip.SetData(data, 0);
                    return null;
                }
                pos += 8 + size + (size & 1);
            }
            return "Failed to decode audio data";
        }

        public static AudioClip GetContent(UnityWebRequest www) => GetCheckedDownloader<DownloadHandlerAudioClip>(www).audioClip;
    }
}
