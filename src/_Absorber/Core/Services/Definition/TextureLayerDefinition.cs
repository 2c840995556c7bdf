/*
 * Layer definition bound to TextureProvider; its constructor only marks Type as the TextureLayer
 * service type.
 */
using _Absorber.Core.Maps.Tiles.Texture;
using JetBrains.Annotations;

namespace _Absorber.Core.Services.Definition
{
    [UsedImplicitly]
    public partial class TextureLayerDefinition : ProviderLayerDefinition<TextureProvider>
    {
        public TextureLayerDefinition()
        {
            Type = ServiceProvider.ServiceType.TextureLayer;
        }
    }
}
