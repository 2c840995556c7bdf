using _Absorber.Core.Maps.Features;
using CodeGen.AbsServiceGenerator;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;
using RedpointGames.SourceGeneratorMonitoring;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(ProviderLayerDefinition<OverlayLayerProvider>))]
    [UsedImplicitly]
    public partial class OverlayLayerDefinition : ProviderLayerDefinition<OverlayLayerProvider>
    {
    }
}
