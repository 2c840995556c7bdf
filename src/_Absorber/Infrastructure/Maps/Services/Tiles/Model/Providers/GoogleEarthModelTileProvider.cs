/*
 * Provides a single model layer whose tileset root always comes from a fixed template filled only
 * with the layer's API key; a missing key becomes an empty string so formatting still proceeds.
 */
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Abstract;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers;

public class GoogleEarthModelTileProvider : SingleModelTileProviderBase
{
    private const string TilesetUrl = "https://tile.googleapis.com/v1/3dtiles/root.json?key={ApiKey}";

    public GoogleEarthModelTileProvider(SingleModelLayerDefinition definition) :
        base(definition)
    {
    }

    protected override DefaultUrlTemplateFormatter BuildFormatter(SingleModelLayerDefinition definition)
    {
        return new DefaultUrlTemplateFormatter(TilesetUrl, definition.ApiKey ?? "");
    }
}
