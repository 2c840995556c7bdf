using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(ExternalVectorLayerDefinition))]
    [UsedImplicitly]
    public partial class StaticVectorLayerDefinition : ExternalVectorLayerDefinition
    {
    }
}
