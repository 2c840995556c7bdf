using Utf8StringInterpolation;

namespace _Absorber.Core.Maps.Features
{
    /// <summary>
    /// Where an external vector layer is loaded from. Stored values depend on member order.
    /// </summary>
    public enum ExternalVectorLayerProvider
    {
        Manifest,
        File,
        GeoServer,
        Url,

        /// <summary>
        /// No provider: the layer loads nothing.
        /// </summary>
        None
    }
}
