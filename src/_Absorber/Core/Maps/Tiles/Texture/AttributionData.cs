/*
 * Holds a tile source's attribution text and icon. Both are fixed by the constructor, because
 * neither property has a setter.
 */
using System;
using Microsoft.Maps.Unity;

namespace _Absorber.Core.Maps.Tiles.Texture
{
    [Serializable]
    public class AttributionData
    {
        // ReSharper disable once MemberCanBePrivate.Global
        public string Contributors { get; }
        public AttributionIcon? Icon { get; }

        public AttributionData(string contributors, AttributionIcon icon = AttributionIcon.None)
        {
            Contributors = contributors;
            Icon = icon;
        }
    }
}
