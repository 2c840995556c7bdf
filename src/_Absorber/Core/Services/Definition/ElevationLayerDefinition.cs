using _Absorber.Core.Maps.Tiles.Elevation;
using JetBrains.Annotations;

namespace _Absorber.Core.Services.Definition
{
    [UsedImplicitly]
    public partial class ElevationLayerDefinition : ProviderLayerDefinition<ElevationProvider>
    {
        public ElevationLayerDefinition()
        {
            Type = ServiceProvider.ServiceType.ElevationLayer;
        }

        /// <summary>
        /// Height samples per tile side; providers use their own default when it is not set.
        /// </summary>
        public int? Resolution { get; set; }

        /// <summary>
        /// Zoom levels between the imagery and the elevation tiles requested for it; the map uses
        /// 2 when it is not set.
        /// </summary>
        public int? ZoomOffset { get; set; }
    }
}
