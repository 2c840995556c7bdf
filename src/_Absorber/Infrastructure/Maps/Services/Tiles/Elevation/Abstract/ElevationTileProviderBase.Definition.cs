using _Absorber.Core.Services.Definition;
using Newtonsoft.Json.Linq;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Elevation.Abstract
{
    public abstract partial class ElevationTileProviderBase
    {
        /// <summary>
        /// Key in the definition's Data that marks heights measured from the geoid (mean sea
        /// level) rather than from the ellipsoid.
        /// </summary>
        private const string GeoidReferenceDataKey = "IsGeoidReference";

        protected ElevationTileProviderBase(ElevationLayerDefinition definition)
        {
            IsGeoidReference = definition?.Data?.TryGetValue(GeoidReferenceDataKey, out JToken token) == true
                               && token.Type == JTokenType.Boolean && token.Value<bool>();
        }
    }
}
