/*
 * Reads single service entries as ServiceDefinition with TypeNameHandling.Auto and checks which
 * subclass comes out, the values it carries and the defaults of properties the JSON leaves out.
 * The class can be named by a Type given as a name or a number, or by $type. Unknown or missing
 * types must throw. A loop over every ServiceType checks that reading and GetDefinition agree on
 * the class.
 */
using System.Linq;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.Tiles.Elevation;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Services.Definition;
using Newtonsoft.Json;
using Xunit;

namespace Tests.Absorber
{
    // Services.json entries are read one by one as ServiceDefinition with TypeNameHandling.Auto
    // (001 ServicesLoader.ParseContent); ServiceDefinition's [JsonConverter] picks the class.
    public class ServiceDefinitionJsonTests
    {
        private static readonly JsonSerializerSettings LoaderSettings = new() { TypeNameHandling = TypeNameHandling.Auto };

        private static ServiceDefinition Read(string json) => JsonConvert.DeserializeObject<ServiceDefinition>(json, LoaderSettings);

        [Fact]
        public void EntriesBecomeTheDefinitionClassTheirTypeNames()
        {
            var elevation = Assert.IsType<ElevationLayerDefinition>(Read(
                "{\"Type\":\"ElevationLayer\",\"ServiceName\":\"Terrain\",\"Provider\":\"Google\"," +
                "\"UriTemplate\":\"http://127.0.0.1:6062/dem/{z}/{x}/{y}\",\"ApiKey\":\"k1\",\"Resolution\":64,\"Data\":{\"MaxZoom\":14}}"));
            Assert.Equal("Terrain", elevation.ServiceName);
            Assert.Equal(ServiceProvider.ServiceType.ElevationLayer, elevation.Type);
            Assert.Equal(ElevationProvider.Google, elevation.Provider);
            Assert.Equal("http://127.0.0.1:6062/dem/{z}/{x}/{y}", elevation.UriTemplate);
            Assert.Equal("k1", elevation.ApiKey);
            Assert.Equal(64, elevation.Resolution);
            // These values are not in the JSON. ZoomOffset stays null, and ServiceAccess is Client
            // for the elevation layer here but Server for the external vector layer below.
            Assert.Null(elevation.ZoomOffset);
            Assert.Equal(14, (int)elevation.Data["MaxZoom"]);
            Assert.Equal(ServiceAccessType.Client, elevation.ServiceAccess);

            // A number names the ServiceType as well.
            var texture = Assert.IsType<TextureLayerDefinition>(Read("{\"Type\":3,\"ServiceName\":\"Imagery\",\"Provider\":\"WebMercator\"}"));
            // The Type given as the number 3 is read as the enum's numeric value and still yields
            // a TextureLayerDefinition.
            Assert.Equal(TextureProvider.WebMercator, texture.Provider);

            var vector = Assert.IsType<ExternalVectorLayerDefinition>(Read(
                "{\"Type\":\"ExternalVectorLayer\",\"ServiceName\":\"Roads\",\"Provider\":\"GeoServer\",\"SubProvider1\":\"Url\",\"MaxVisibleFeatures\":20}"));
            Assert.Equal(ExternalVectorLayerProvider.GeoServer, vector.Provider);
            Assert.Equal(_Absorber.Core.Services.IO.ExternalSaveProvider.Url, vector.SubProvider1);
            Assert.Equal(20, vector.MaxVisibleFeatures);
            Assert.Equal(ServiceAccessType.Server, vector.ServiceAccess);

            var active = Assert.IsType<ActiveVectorLayerDefinition>(Read("{\"Type\":\"ActiveVectorLayer\",\"ServiceName\":\"Tracks\",\"RefreshDelay\":2.5}"));
            Assert.Equal(2.5f, active.RefreshDelay);
            // RefreshDelay is the only property the JSON gives, so MaxVisibleFeatures comes out as
            // 150 and OnByDefault as false.
            Assert.Equal(150, active.MaxVisibleFeatures);
            Assert.False(active.OnByDefault);
        }

        [Fact]
        public void AnEntryWithoutTypeMayNameItsClassWithDollarType()
        {
            // An entry without a Type field can name its class through an assembly-qualified $type
            // name.
            var rss = Assert.IsType<RssFeedDefinition>(Read(
                "{\"$type\":\"" + typeof(RssFeedDefinition).AssemblyQualifiedName + "\",\"ServiceName\":\"News\",\"Url\":\"http://127.0.0.1:6062/rss.xml\"}"));
            Assert.Equal("http://127.0.0.1:6062/rss.xml", rss.Url);
        }

        [Fact]
        public void AnUnknownServiceTypeIsRejected()
        {
            // Both an unknown type name and an entry with no type information throw
            // JsonSerializationException.
            Assert.Throws<JsonSerializationException>(() => Read("{\"Type\":\"Teleporter\",\"ServiceName\":\"X\"}"));
            Assert.Throws<JsonSerializationException>(() => Read("{\"ServiceName\":\"no type\"}"));
        }

        [Fact]
        public void EveryServiceTypeHasADefinitionOfThatType()
        {
            // Loops over every ServiceType value: GetDefinition and reading {"Type": name} must
            // give the same class, so a new enum value needs both a definition and a reader
            // mapping.
            foreach (var type in System.Enum.GetValues(typeof(ServiceProvider.ServiceType)).Cast<ServiceProvider.ServiceType>())
            {
                var definition = Assert.IsAssignableFrom<ServiceDefinition>(ServiceProvider.ServiceDefinitionExtensions.GetDefinition(type));
                var read = Read("{\"Type\":\"" + type + "\",\"ServiceName\":\"s\"}");
                Assert.Equal(definition.GetType(), read.GetType());
            }
        }
    }
}
