using _Absorber.Core.Maps.Places;
using CodeGen.AbsServiceGenerator;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;
using RedpointGames.SourceGeneratorMonitoring;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(ProviderLayerDefinition<PlacesSearchProvider>))]
    [UsedImplicitly]
    public partial class PlacesSearchDefinition : ProviderLayerDefinition<PlacesSearchProvider>
    {
    }
}
