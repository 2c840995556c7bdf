using System;

namespace _Absorber.Core.Managers.Privileges
{
    /// <summary>
    /// Bit flags, so one user may hold several roles. None = 0 must stay zero, so that "no roles"
    /// tests work.
    /// </summary>
    [Flags]
    public enum RoleFlag
    {
        None = 0,
        Map = 1 << 0,
        Assets = 1 << 1,
        IO = 1 << 2,
        Simulation = 1 << 3,
        Painting = 1 << 4,
        EditMode = 1 << 5,

        /// <summary>
        /// Every role: what the room owner and a room without restrictions grant.
        /// </summary>
        AbsorberPrivileges = Map | Assets | IO | Simulation | Painting | EditMode
    }
}
