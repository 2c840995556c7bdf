/*
 * Serializable byte severity levels, ordered from Debug at zero up to Critical at four.
 */
using System;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    [Serializable]
    public enum Severity : byte
    {
        Debug,
        Inforamtion,
        Warning,
        Error,
        Critical
    }
}
