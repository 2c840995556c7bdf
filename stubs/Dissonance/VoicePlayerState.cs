// Stand-in for Dissonance Voice's VoicePlayerState (voice chat library): one player in the voice session, with local mute.
namespace Dissonance
{
    public class VoicePlayerState
    {
        public VoicePlayerState(string name, IDissonancePlayer tracker = null)
        {
            Name = name;
            Tracker = tracker;
        }

        public string Name { get; }
        public IDissonancePlayer Tracker { get; internal set; }
        public bool IsLocalPlayer { get; internal set; }
        public bool IsLocallyMuted { get; set; }
        public bool IsSpeaking { get; internal set; }
    }
}
