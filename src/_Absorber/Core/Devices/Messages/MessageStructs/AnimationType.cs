/*
 * Body poses stored as one serializable byte each; NotApplicable comes first, so it is zero and
 * the value of any unset field.
 */
using System;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    [Serializable]
    public enum AnimationType : byte
    {
        NotApplicable,
        UprightStandingStill,
        UprightWalking,
        UprightRunning,
        Kneeling,
        Prone,
        Crawling,
        Swimming,
        Parachuting,
        Jumping,
        Sitting,
        Squatting,
        Crouching,
        Wading
    }
}
