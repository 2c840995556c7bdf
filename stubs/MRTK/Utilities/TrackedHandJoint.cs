// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.TrackedHandJoint: the joints of an articulated hand.
namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public enum TrackedHandJoint
    {
        None = 0,
        Wrist,
        Palm,
        ThumbMetacarpalJoint,
        ThumbProximalJoint,
        ThumbDistalJoint,
        ThumbTip,
        IndexMetacarpal,
        IndexKnuckle,
        IndexMiddleJoint,
        IndexDistalJoint,
        IndexTip,
        MiddleMetacarpal,
        MiddleKnuckle,
        MiddleMiddleJoint,
        MiddleDistalJoint,
        MiddleTip,
        RingMetacarpal,
        RingKnuckle,
        RingMiddleJoint,
        RingDistalJoint,
        RingTip,
        PinkyMetacarpal,
        PinkyKnuckle,
        PinkyMiddleJoint,
        PinkyDistalJoint,
        PinkyTip,
    }
}
