using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;

namespace _Absorber.Core.Maps.Tiles.Texture
{
    /// <summary>
    /// A catalog of imagery layers, picked by TextureCatalogProvider.
    /// </summary>
    public interface ITextureCatalogProvider : ICatalogProvider<TextureLayerDefinition>
    {
    }
}
