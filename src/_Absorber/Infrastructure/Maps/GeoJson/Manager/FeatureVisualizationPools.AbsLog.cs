// Output of the [AbsLog] logger generator: LogFilePath, the source path the class logs under.
namespace _Absorber.Infrastructure.Maps.GeoJson.Manager
{
    public partial class FeatureVisualizationPools
    {
        private const string LogFilePath = "Maps/GeoJson/Manager/FeatureVisualizationPools.cs";
    }
}
