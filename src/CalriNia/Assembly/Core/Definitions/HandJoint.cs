/*
 * Bit flags for tracked hand joints. Each joint has one bit, and aggregate members OR those bits
 * by finger or by joint kind. Bit 1 is used by no member, so Palm is 4.
 */
using System;

namespace CalriNia.Assembly.Core.Definitions
{
    /// <summary>
    /// Flags allows combined values; test membership with HasFlag or a bitwise AND. For example,
    /// Tips is 64 + 2048 + 65536 + 2097152 + 67108864 = 69273664.
    /// </summary>
    [Flags]
    //WRIST=2^0, PALM=2^2, THUMB_METACARPAL_JOINT=2^3, THUMB_PROXIMAL_JOINT=2^4, THUMB_DISTAL_JOINT=2^5, THUMB_TIP=2^6, INDEX_METACARPAL=2^7, INDEX_KNUCKLE=2^8, INDEX_MIDDLE_JOINT=2^9,
    //INDEX_DISTAL_JOINT=2^10, INDEX_TIP=2^11, MIDDLE_METACARPAL=2^12, MIDDLE_KNUCKLE=2^13, MIDDLE_MIDDLE_JOINT=2^14, MIDDLE_DISTAL_JOINT=2^15, MIDDLE_TIP=2^16, RING_METACARPAL=2^17, RING_KNUCKLE=2^18,
    //RING_MIDDLE_JOINT=2^19, RING_DISTAL_JOINT=2^20, RING_TIP=2^21, PINKY_METACARPAL=2^22, PINKY_KNUCKLE=2^23, PINKY_MIDDLE_JOINT=2^24, PINKY_DISTAL_JOINT=2^25, PINKY_TIP=2^26
    public enum HandJoint
    {
        None        = 0,
        Wrist       = (1 << 0),
        Palm        = (1 << 2),

        // Finger Thumb
        ThumbMetacarpalJoint    = (1 << 3),
        ThumbProximalJoint      = (1 << 4),
        ThumbDistalJoint        = (1 << 5),
        ThumbTip                = (1 << 6),
        //Finger Index
        IndexMetacarpal     = (1 << 7),
        IndexKnuckle        = (1 << 8),
        IndexMiddleJoint    = (1 << 9),
        IndexDistalJoint    = (1 << 10),
        IndexTip            = (1 << 11),
        //Finger Middle
        MiddleMetacarpal    = (1 << 12),
        MiddleKnuckle       = (1 << 13),
        MiddleMiddleJoint   = (1 << 14),
        MiddleDistalJoint   = (1 << 15),
        MiddleTip           = (1 << 16),
        //Finger Ring
        RingMetacarpal      = (1 << 17),
        RingKnuckle         = (1 << 18),
        RingMiddleJoint     = (1 << 19),
        RingDistalJoint     = (1 << 20),
        RingTip             = (1 << 21),
        //Finger Pinky
        PinkyMetacarpal     = (1 << 22),
        PinkyKnuckle        = (1 << 23),
        PinkyMiddleJoint    = (1 << 24),
        PinkyDistalJoint    = (1 << 25),
        PinkyTip            = (1 << 26),
        
        //Aggregate types
        Metacarpals = ThumbMetacarpalJoint | IndexMetacarpal | MiddleMetacarpal | RingMetacarpal | PinkyMetacarpal,
        /// <summary>
        /// Has no thumb bit, because the thumb has no Knuckle member.
        /// </summary>
        Knuckles    = IndexKnuckle | MiddleKnuckle | RingKnuckle | PinkyKnuckle,
        /// <summary>
        /// For the thumb, ThumbProximalJoint stands in as its middle joint.
        /// </summary>
        Middles     = ThumbProximalJoint | IndexMiddleJoint | MiddleMiddleJoint | RingMiddleJoint | PinkyMiddleJoint,
        Distals     = ThumbDistalJoint | IndexDistalJoint | MiddleDistalJoint | RingDistalJoint | PinkyDistalJoint,
        Tips        = ThumbTip | IndexTip | MiddleTip | RingTip | PinkyTip,
        
        //Aggregate Finger
        Thumb   = ThumbMetacarpalJoint | ThumbProximalJoint | ThumbDistalJoint | ThumbTip,
        /// <summary>
        /// Thumb combines four joints, while this and the other fingers combine five each. The
        /// highest bit, 26, still fits in the int backing type.
        /// </summary>
        Index   = IndexMetacarpal | IndexKnuckle | IndexMiddleJoint | IndexDistalJoint | IndexTip,
        Middle  = MiddleMetacarpal | MiddleKnuckle | MiddleMiddleJoint | MiddleDistalJoint | MiddleTip,
        Ring    = RingMetacarpal | RingKnuckle | RingMiddleJoint | RingDistalJoint | RingTip,
        Pinky   = PinkyMetacarpal | PinkyKnuckle | PinkyMiddleJoint | PinkyDistalJoint | PinkyTip
        
    }
}
