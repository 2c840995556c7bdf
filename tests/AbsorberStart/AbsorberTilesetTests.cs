/*
 * Starts a host against loopback file servers that serve a services list, and checks what the host
 * does with three kinds of layer: a model layer read through a manifest, a model layer read from a
 * directory listing, and a polled live feed switched on from the XR layers menu. Each test builds
 * its JSON in memory and serves it. It starts the session with the services URL or with the
 * serving files, then waits with RunUntil for one visible effect: a path the host requested, a
 * tileset registered with the pin manager, or a locatable spawned in the scene. Every test ends by
 * asserting that Quit returns 0.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Absorber;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>001's 3D tilesets and active vector layers in the host as `player absorber` starts it.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void AModelLayerOfTheServicesHasItsManifestAndItsTilesetsFetchedFromItsServer()
        {
            // The manifest is a JSON array whose json_path entries are relative to the layer's
            // UriTemplate. Here "/city/tileset.json" under ".../tiles" gives the
            // "/tiles/city/tileset.json" request that the test waits for below.
            var manifest = new JArray(new JObject { ["json_path"] = "/city/tileset.json", ["tileset_name"] = "City" });
            // Only the manifest is served. The test checks that the tileset was asked for, not
            // what came back, so no tileset.json is needed on this server.
            using var tiles = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/tiles/Manifest"] = Utf8(manifest.ToString()) });
            var services = new JArray(new JObject
            {
                ["Type"] = "ModelLayer", ["ServiceName"] = "Loopback city", ["Provider"] = "Manifest", ["UriTemplate"] = tiles.BaseUrl + "/tiles"
            });
            // The services list comes from its own server, so the tile server's Requested log
            // holds only the manifest and tileset paths.
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            var session = StartHost(servicesFile.BaseUrl + "/Services.json");

            // Once the services are in, the tileset loader reads the layer's manifest and asks for each tileset it lists.
            Assert.True(session.RunUntil(() => tiles.Requested.Contains("/tiles/city/tileset.json")), "asked for: " + string.Join(",", tiles.Requested));
            // The manifest request must also be logged. This shows the tileset URL was built from
            // reading it and not guessed.
            Assert.Contains("/tiles/Manifest", tiles.Requested);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AWebServerModelLayerRegistersEveryTilesetItsDirectoryListingNames()
        {
            // The server's directory listing names three tilesets, each a region, whose downloads end at about the same time.
            var names = new[] { "north", "south", "west" };
            // The listing is HTML with one table row per folder. Each row has a "display-name"
            // cell whose link text ends in "/", such as "north/". The three folder names are
            // exactly what Registered must return.
            var files = new Dictionary<string, byte[]>
            {
                ["/tiles/"] = Utf8("<table>" + string.Concat(names.Select(n =>
                    $"<tr><td class=\"perms\">(drwxr-xr-x)</td><td class=\"display-name\"><a href=\"{n}/\">{n}/</a></td></tr>")) + "</table>")
            };
            // Every folder gets a tileset.json holding only a root bounding region. All three use
            // the same region values, so the tilesets differ only by name.
            foreach (var name in names)
                files[$"/tiles/{name}/tileset.json"] = Utf8(new JObject
                {
                    ["root"] = new JObject { ["boundingVolume"] = new JObject { ["region"] = new JArray(0.6, 0.55, 0.601, 0.551, 0, 40) } }
                }.ToString());
            // One server holds both the listing and the three tileset files, keyed by request
            // path.
            using var tiles = new LoopbackFileServer(files);
            var services = new JArray(new JObject
            {
                ["Type"] = "ModelLayer", ["ServiceName"] = "Loopback folders", ["Provider"] = "WebServer", ["UriTemplate"] = tiles.BaseUrl + "/tiles/"
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });
            var session = StartHost(servicesFile.BaseUrl + "/Services.json");

            // Each tileset the listing names is registered with the pin manager, none lost to another arriving at once.
            static string[] Registered() => _Absorber.Infrastructure.Managers.Map.TilesetPinManager.Instance.GetTilesetData().Select(t => t.tilesetName).OrderBy(n => n).ToArray();
            // The wait checks only the count. A duplicate registration that replaced another name
            // could still reach three, so the sorted comparison on the next line catches that
            // case.
            Assert.True(session.RunUntil(() => Registered().Length == names.Length), "registered: " + string.Join(",", Registered()));
            Assert.Equal(names.OrderBy(n => n), Registered());
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AnActiveVectorLayerSwitchedOnInTheXrLayersMenuShowsItsLiveFeaturesAsLocatables()
        {
            // The layer's live feed: one unit at the map's default place.
            var place = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.DefaultSpawnLocation;
            // The feed holds one point feature. Its coordinates are in longitude, latitude order
            // and placed at the map's default spawn location, so the coordinates read back later
            // can be compared with place.
            var feed = new JObject
            {
                ["features"] = new JArray(new JObject
                {
                    ["type"] = "feature", ["properties"] = new JObject { ["id"] = "uav-1", ["name"] = "Scout", ["desc"] = "", ["sidc"] = "10031000001211000000" },
                    ["geometry"] = new JObject { ["type"] = "point", ["coordinates"] = new JArray(place.Longitude, place.Latitude) }
                })
            };
            // files starts as null so the handler lambda can capture it. The handler builds the
            // Services.json answer only when a request comes in, which is after the assignment has
            // finished, so files! already refers to the server.
            LoopbackFileServer files = null;
            files = new LoopbackFileServer(path => path switch
            {
                "/Services.json" => Utf8(new JArray(new JObject
                {
                    ["Type"] = "ActiveVectorLayer", ["ServiceName"] = "Live units", ["UriTemplate"] = files!.BaseUrl + "/units.json", ["RefreshDelay"] = 1
                }).ToString()),
                "/units.json" => Utf8(feed.ToString()),
                _ => null
            });
            // The using declaration disposes the server when the test ends. It takes over the
            // variable because the handler had to capture files before a using declaration could
            // be written.
            using var server = files;
            var session = StartXrWithMap(files: files);

            // The layers menu's active vector group opens onto the layer, whose checkbox switches it on for the session.
            var grid = OpenFromHandMenu(session, "Layers", "LayersMenu").transform.Find("Grid");
            // Finds a menu entry by its GameObject name among the grid's direct children only. It
            // returns null until the entry has been created.
            GameObject Entry(string name) => Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).gameObject).FirstOrDefault(e => e.name == name);
            // The is-pattern fails both while the entry is null and while it exists but is
            // inactive, so the wait ends only when the group is really listed.
            Assert.True(session.RunUntil(() => Entry("Active Vector Layer") is { activeSelf: true }), "the group was not listed");
            XrHand.Press(grid.gameObject, "Active Vector Layer");
            Assert.True(session.RunUntil(() => Entry("Live units") is { activeSelf: true }), "the layer was not listed");
            // The checkbox is clicked through its link component directly, not by a simulated hand
            // press.
            Entry("Live units").GetComponent<_Absorber.MRTK2App.Utility.AbstractionLinks.MrtkCheckboxButtonLink>().TriggerClick();

            // The server polls the feed and shares its features; each becomes a locatable at its place.
            static _Absorber.Infrastructure.Managers.MapLocatables.Locatable.UniversalMapLocatable Scout() =>
                Object.FindObjectsByType<_Absorber.Infrastructure.Managers.MapLocatables.Locatable.UniversalMapLocatable>(FindObjectsSortMode.None).FirstOrDefault(l => l.name == "Scout");
            // On failure, the message lists every path the server was asked for. This shows
            // whether the feed was ever polled.
            Assert.True(session.RunUntil(() => Scout() != null), "the feature was not shown: " + string.Join(",", files.Requested));
            Assert.Contains("/units.json", files.Requested);
            // The locatable's map coordinates are read back and compared with place to five
            // decimal places. Both values are rounded to 1e-5 degrees before the comparison.
            _Absorber.Infrastructure.Managers.MapLocatables.Service.LocationMapService.Instance.GetMapCoords(Scout(), out var lat, out var lon, out _, out _);
            Assert.Equal(place.Latitude, lat, 5);
            Assert.Equal(place.Longitude, lon, 5);
            Assert.Equal(0, session.Quit());
        }
    }
}
