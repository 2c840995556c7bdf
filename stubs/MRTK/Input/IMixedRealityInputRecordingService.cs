// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityInputRecordingService: records input into an animation file.
using System.Threading.Tasks;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityInputRecordingService : IMixedRealityInputDeviceManager
    {
        bool IsRecording { get; }

        bool UseBufferTimeLimit { get; set; }

        float RecordingBufferTimeLimit { get; set; }

        void StartRecording();

        void StopRecording();

        void DiscardRecordedInput();

        string SaveInputAnimation(string directory = null);

        string SaveInputAnimation(string filename, string directory = null);

        Task<string> SaveInputAnimationAsync(string directory = null);

        Task<string> SaveInputAnimationAsync(string filename, string directory = null);
    }
}
