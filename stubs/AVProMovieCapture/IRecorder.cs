// Stand-in for the recorder interface of the AVPro Movie Capture utility plug-in (not served): the project implements it
// (RecordingBridge) but calls nothing through it, so it carries no members.
namespace Plugins.UnityClientPlugins.AVProMovieCapture.Runtime.Utility
{
    public interface IRecorder
    {
    }
}
