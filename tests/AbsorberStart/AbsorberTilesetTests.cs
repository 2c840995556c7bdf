using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Absorber;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>001's 3D tilesets in the host as `player absorber` starts it.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void AModelLayerOfTheServicesHasItsManifestAndItsTilesetsFetchedFromItsServer()
        {
            var manifest = new JArray(new JObject { ["json_path"] = "/city/tileset.json", ["tileset_name"] = "City" });
            using var tiles = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/tiles/Manifest"] = Utf8(manifest.ToString()) });
            var services = new JArray(new JObject
            {
                ["Type"] = "ModelLayer", ["ServiceName"] = "Loopback city", ["Provider"] = "Manifest", ["UriTemplate"] = tiles.BaseUrl + "/tiles"
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            var session = StartHost(servicesFile.BaseUrl + "/Services.json");

            // Once the services are in, the tileset loader reads the layer's manifest and asks for each tileset it lists.
            Assert.True(session.RunUntil(() => tiles.Requested.Contains("/tiles/city/tileset.json")), "asked for: " + string.Join(",", tiles.Requested));
            Assert.Contains("/tiles/Manifest", tiles.Requested);
            Assert.Equal(0, session.Quit());
        }
    }
}
