/*
 * Serializable byte damage levels, ordered from NoDamage, which is zero and the default, up to
 * Destroyed.
 */
using System;

namespace _Absorber.Core.Devices.Messages.MessageStructs
{
    [Serializable]
    public enum DamageState : byte
    {
        NoDamage,
        SlightDamage,
        ModerateDamage,
        Destroyed
    }
}
