using _Absorber.Core.Maps.Tiles.Texture;
using JetBrains.Annotations;
using Microsoft.Extensions.DependencyInjection;

namespace _Absorber.Core.Services.Definition
{
    [RegisterService(Lifetime = ServiceLifetime.Transient, ParentServiceType = typeof(CatalogDefinition<TextureProvider>))]
    [UsedImplicitly]
    public partial class TextureLayerCatalogDefinition : CatalogDefinition<TextureProvider>
    {
    }
}
