using _Absorber.Core.Maps.Features;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(ProviderLayerDefinition<OverlayLayerProvider>))]
    [UsedImplicitly]
    public partial class OverlayLayerDefinition : ProviderLayerDefinition<OverlayLayerProvider>
    {
    }
}
