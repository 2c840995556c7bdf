// Stand-in for Unity's UnityEngine.Audio.AudioMixerGroup (audio module): a mixer group reference, data only.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
