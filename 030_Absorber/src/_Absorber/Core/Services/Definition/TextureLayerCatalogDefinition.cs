using _Absorber.Core.Maps.Tiles.Texture;
using CodeGen.AbsServiceGenerator;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;
using RedpointGames.SourceGeneratorMonitoring;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(CatalogDefinition<TextureProvider>))]
    [UsedImplicitly]
    public partial class TextureLayerCatalogDefinition : CatalogDefinition<TextureProvider>
    {
    }
}
