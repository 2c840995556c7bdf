/*
 * Serializable byte device states; an unset value reads as Unknown, which is zero.
 */
using System;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    [Serializable]
    public enum State : byte
    {
        Unknown,
        Standby,
        Active,
        Emergency
    }
}
