/*
 * Serializable byte tileset loading strategies; Default is zero.
 */
using System;

namespace _Absorber.Core.Network.Primatives
{
    [Serializable]
    public enum TilesetLoadStrategy : byte
    {
        Default,
        ScreenSpaceError,
        MapZoom,
        Obj
    }
}
