// Stand-in for Dissonance Voice's IDissonancePlayer (voice chat library): a player the voice system tracks.
namespace Dissonance
{
    public interface IDissonancePlayer
    {
        string PlayerId { get; }
        bool IsTracking { get; }
    }
}
