// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityInputPlaybackService: plays a recorded input animation back.
using System.Threading.Tasks;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityInputPlaybackService : IMixedRealityInputDeviceManager
    {
        bool IsPlaying { get; }

        float Duration { get; }

        float LocalTime { get; set; }

        void Play();

        void Stop();

        void Pause();

        bool LoadInputAnimation(string filepath);

        Task<bool> LoadInputAnimationAsync(string filepath);
    }
}
