/*
 * Layer definition for single-model providers; its constructor only sets Type to the
 * SingleModelLayer service type, and everything else comes from the base class.
 */
using _Absorber.Core.Maps.ModelTiles;
using JetBrains.Annotations;

namespace _Absorber.Core.Services.Definition
{
    [UsedImplicitly]
    public partial class SingleModelLayerDefinition : ProviderLayerDefinition<SingleModelProvider>
    {
        public SingleModelLayerDefinition()
        {
            Type = ServiceProvider.ServiceType.SingleModelLayer;
        }
    }
}
