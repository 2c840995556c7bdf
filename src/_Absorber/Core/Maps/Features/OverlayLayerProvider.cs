/*
 * Sources for overlay layers; the first one, at zero, is the default.
 */
using UnityEngine;

namespace _Absorber.Core.Maps.Features
{
    public enum OverlayLayerProvider
    {
        Mapillary,
        StreetLabels,
        OpenWeather
    }
}
