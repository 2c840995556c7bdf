// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityEyeGazeDataProvider: a source of eye rays.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityEyeGazeDataProvider : IMixedRealityDataProvider
    {
    }
}
