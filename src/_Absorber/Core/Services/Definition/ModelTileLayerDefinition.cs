/*
 * Service definition for the model tile provider layer; its constructor fixes its service type to
 * ModelLayer.
 */
using _Absorber.Core.Maps.ModelTiles;
using JetBrains.Annotations;

namespace _Absorber.Core.Services.Definition
{
    [UsedImplicitly]
    public partial class ModelTileLayerDefinition : ProviderLayerDefinition<ModelTileProvider>
    {
        public ModelTileLayerDefinition()
        {
            Type = ServiceProvider.ServiceType.ModelLayer;
        }
    }
}
