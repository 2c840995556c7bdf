using _Absorber.Core.Maps.Places;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(ProviderLayerDefinition<PlacesSearchProvider>))]
    [UsedImplicitly]
    public partial class PlacesSearchDefinition : ProviderLayerDefinition<PlacesSearchProvider>
    {
    }
}
