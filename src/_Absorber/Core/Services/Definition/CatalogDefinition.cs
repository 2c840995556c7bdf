using System;
using _Absorber.Core.Maps.Tiles.Texture;

namespace _Absorber.Core.Services.Definition
{
    /// <summary>
    /// A catalog that lists layers instead of serving one: Provider picks how the catalog is read,
    /// LayerProvider the provider each listed layer is given.
    /// </summary>
    public abstract class CatalogDefinition<TLayerProvider> : ProviderLayerDefinition<TextureCatalogProvider>
        where TLayerProvider : Enum
    {
        public TLayerProvider LayerProvider { get; set; }
    }
}
