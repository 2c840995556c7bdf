// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.MixedRealityCapability: capabilities a data provider can report.
namespace Microsoft.MixedReality.Toolkit
{
    public enum MixedRealityCapability
    {
        ArticulatedHand = 0,
        GGVHand,
        MotionController,
        EyeTracking,
        VoiceCommand,
        VoiceDictation,
        SpatialAwarenessMesh,
        SpatialAwarenessPlane,
        SpatialAwarenessPoint,
    }
}
