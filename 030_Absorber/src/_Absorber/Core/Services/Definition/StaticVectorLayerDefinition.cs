using CodeGen.AbsServiceGenerator;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;
using RedpointGames.SourceGeneratorMonitoring;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(ExternalVectorLayerDefinition))]
    [UsedImplicitly]
    public partial class StaticVectorLayerDefinition : ExternalVectorLayerDefinition
    {
    }
}
