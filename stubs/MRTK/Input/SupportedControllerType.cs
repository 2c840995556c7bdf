// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.SupportedControllerType: controller families a data provider maps.
using System;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [Flags]
    public enum SupportedControllerType
    {
        GenericOpenVR = 1 << 0,
        ViveWand = 1 << 1,
        ViveKnuckles = 1 << 2,
        OculusTouch = 1 << 3,
        OculusRemote = 1 << 4,
        WindowsMixedReality = 1 << 5,
        GenericUnity = 1 << 6,
        Xbox = 1 << 7,
        TouchScreen = 1 << 8,
        Mouse = 1 << 9,
        ArticulatedHand = 1 << 10,
        GGVHand = 1 << 11,
    }
}
