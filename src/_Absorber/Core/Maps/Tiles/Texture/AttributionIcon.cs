/*
 * Serializable attribution icon choices; None is zero and the default.
 */
using System;

namespace _Absorber.Core.Maps.Tiles.Texture
{
    [Serializable]
    public enum AttributionIcon
    {
        None,
        Custom,
        Google,
        MapBox,
        Bing
    }
}
