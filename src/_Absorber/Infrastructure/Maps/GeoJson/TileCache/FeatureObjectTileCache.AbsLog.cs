// Output of the [AbsLog] logger generator: LogFilePath, the source path the class logs under.
namespace _Absorber.Infrastructure.Maps.GeoJson.TileCache
{
    public partial class FeatureObjectTileCache
    {
        private const string LogFilePath = "Maps/GeoJson/TileCache/FeatureObjectTileCache.cs";
    }
}
