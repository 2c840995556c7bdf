/*
 * Service definition for the data store provider layer; its constructor fixes its service type to
 * DataStore.
 */
using _Absorber.Core.Maps.Tiles.Texture;
using JetBrains.Annotations;

namespace _Absorber.Core.Services.Definition
{
    [UsedImplicitly]
    public partial class DataStoreDefinition : ProviderLayerDefinition<DataStoreProvider>
    {
        public DataStoreDefinition()
        {
            Type = ServiceProvider.ServiceType.DataStore;
        }
    }
}
