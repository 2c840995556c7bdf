/*
 * Exercises four parts of the core data layer on the shared engine fixture: the SQLite cache
 * store, geodetic conversion and distance, URL template expansion for tile and coverage services,
 * and the netcode byte profiler. Each test builds its own inputs and checks results through the
 * public statics and instances. Several tests change process-wide state: the file server path, the
 * current culture, and the profiler's recording flag and counters. The shared xUnit collection
 * keeps these tests from running in parallel with the other engine tests, and the culture and
 * profiler changes are undone in finally blocks.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using _Absorber.Core.Extensions.Locations;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.DataStore.Impl;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Settings.Raw;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using UnityEngine;
using UnityNetcodePerformanceTools;
using Unity.Collections;
using Unity.Netcode;
using Xunit;

namespace Tests.Absorber
{
    // The local cache, geodesy and tile URL helpers of 030.
    [Collection(AbsorberEngineCollection.Name)]
    public class CoreDataTests : AbsorberEngineTest
    {
        [Fact]
        public void DataStoreKeepsNetworkItemsInOneDatabasePerItemType()
        {
            // What the engine runs before the first scene: the cache folder and the SQLite build.
            typeof(SQLiteDataStoreProvider).GetMethod("OnBootstrap", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
            var store = new SQLiteDataStoreProvider();

            var home = new NetworkLocation { Latitude = 32.0853, Longitude = 34.7818, Altitude = 12f };
            Await(store.AddItem(DataStoreItemExtensions.GetDataStoreItem(home, "home")));
            Await(store.AddItem(DataStoreItemExtensions.GetDataStoreItem(new NetworkLocation { Latitude = 1, Longitude = 2 }, "work")));
            // A NamedLocation is stored through the same NetworkDataStoreItem type as the two
            // NetworkLocation entries, which the counts below rely on.
            Await(store.AddItem(DataStoreItemExtensions.GetDataStoreItem(new NamedLocation { Name = "base", Latitude = 3 }, "base")));

            // The key is built from the value type and the name, so the same name under another
            // type would give a different key.
            var key = DataStoreItemExtensions.GenerateCacheKey<NetworkLocation>("home");
            var item = Await(store.GetItem<NetworkDataStoreItem>(key));
            var read = DataStoreItemExtensions.ReadDataStoreItem<NetworkLocation>(item);
            // The precision argument rounds both values to five decimals before comparing; the
            // float altitude is compared to one decimal.
            Assert.Equal(32.0853, read.Latitude, 5);
            Assert.Equal(12f, read.Altitude, 1);

            // The type predicate matches only the two NetworkLocation items, while the unfiltered
            // call on the next line sees all three rows in the same table.
            var locations = Await(store.GetAllItems(DataStoreItemExtensions.GenerateSearchPredicate<NetworkLocation>()));
            Assert.Equal(2, locations.Count());
            Assert.Equal(3, (Await(store.GetAllItems<NetworkDataStoreItem>())).Count());

            Await(store.RemoveItem<NetworkDataStoreItem>(key));
            Assert.Null(Await(store.GetItem<NetworkDataStoreItem>(key)));
            // The database file is named after the item type and is expected to remain on disk
            // after its row is removed.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataPath.CachedDataPath, "NetworkDataStoreItem.db")));
            store.Dispose();
        }

        [Fact]
        public void GeodesyConvertsBetweenGeodeticEcefAndText()
        {
            // The point at zero latitude, longitude and height lies on the equator at the prime
            // meridian, so X is the WGS84 semi-major axis and Y is zero.
            var ecef = ConversionHelper.LlaToEcef(0, 0, 0);
            Assert.Equal(6378137.0, ecef[0], 3);
            Assert.Equal(0.0, ecef[1], 3);

            var e = new LatLonAlt(31.7683, 35.2137, 754).LlaToEcef();
            // The round trip must return the input to six decimals of a degree and two decimals of
            // a metre.
            var lla = ConversionHelper.EcefToLatLonAlt(e[0], e[1], e[2]);
            Assert.Equal(31.7683, lla.LatitudeInDegrees, 6);
            Assert.Equal(35.2137, lla.LongitudeInDegrees, 6);
            Assert.Equal(754, lla.AltitudeInMeters, 2);

            // Tel Aviv to Jerusalem on the WGS84 ellipsoid.
            var telAviv = new Location { Latitude = 32.0853, Longitude = 34.7818 };
            var jerusalem = new Location { Latitude = 31.7683, Longitude = 35.2137 };
            // The two cities are about 54 km apart, so a 1 km window around that value allows for
            // the method's rounding and its earth model.
            Assert.InRange(ConversionHelper.GetDistanceBetweenLocations(telAviv, jerusalem), 53_500, 54_500);

            // A bearing of 90 degrees points due east, so over 1000 m the latitude has to stay
            // within the third decimal.
            var back = ConversionHelper.GetLocationFromOriginAndBearing(new NetworkLocation { Latitude = 32.0853, Longitude = 34.7818 }, 90.0, 1000.0);
            Assert.Equal(32.0853, back.Latitude, 3);
            Assert.InRange(ConversionHelper.GetDistanceBetweenLocations(new NetworkLocation { Latitude = 32.0853, Longitude = 34.7818 }, back), 995, 1005); // haversine back over the ellipsoidal step

            Assert.True("31.7683, 35.2137".TryParseLocation(out var parsed));
            Assert.Equal(35.2137, parsed.Longitude);
            // Both a pair whose first value is beyond 90 and a lone number are expected to be
            // rejected.
            Assert.False("95 10".TryParseLocation(out _));
            Assert.False("31.7".TryParseLocation(out _));
            // Format writes latitude and then longitude, each with six decimals and separated by
            // one space; for example, 31.7683 becomes 31.768300.
            Assert.Equal("31.768300 35.213700", LocationExtensions.Format(parsed));
        }

        [Fact]
        public void TileUrlTemplatesExpandTheTileTheBoxAndTheKey()
        {
            // The '+' in {+FileServerPath} is reserved expansion, which leaves ':' and '/' in the
            // path unescaped, as the expected URL shows.
            DataPath.FileServerPath = "http://127.0.0.1:6062/";
            var plain = new DefaultUrlTemplateFormatter("{+FileServerPath}/Services.json?key={ApiKey}", "k1");
            Assert.Equal("http://127.0.0.1:6062/Services.json?key=k1", plain.Format());
            // FormatExample puts a placeholder in place of the key, and the next Format call shows
            // that the real key is unchanged.
            Assert.Equal("http://127.0.0.1:6062/Services.json?key=secret", plain.FormatExample());
            Assert.Equal("http://127.0.0.1:6062/Services.json?key=k1", plain.Format());

            var mercator = new MercatorUrlTemplateFormatter("http://127.0.0.1:8080/tiles/{z}/{x}/{y}.png");
            // Called without arguments, Format fills x, y and z with zero.
            Assert.Equal("http://127.0.0.1:8080/tiles/0/0/0.png", mercator.Format());
            // The arguments are taken as x, y and then zoom, matching {x}, {y} and {z} in the
            // template.
            Assert.Equal("http://127.0.0.1:8080/tiles/12/2446/1655.png", mercator.Format(2446, 1655, 12));

            var box = new GeoBoundingBox(new LatLon(50, 10), new LatLon(51, 11));
            var wms = new WmsUrlTemplateFormatter("http://127.0.0.1:8080/wms?layers=dem", 256, null);
            // The box is built from LatLon pairs with latitude first, but bbox is written as min
            // lon, min lat, max lon, max lat; the size fills both width and height, and ':' and
            // '/' in srs and format are percent-encoded.
            Assert.Equal("http://127.0.0.1:8080/wms?layers=dem&bbox=10,50,11,51&width=256&height=256&srs=EPSG%3A4326&styles=&format=image%2Fgeotiff",
                wms.Format(box));
            var wcs = new WcsUrlTemplateFormatter("http://127.0.0.1:8080/wcs?coverage=dem", 64);
            // WCS writes one subset per axis, longitude first, and uses the single size for both
            // SCALESIZE axes.
            Assert.Equal("http://127.0.0.1:8080/wcs?coverage=dem&subset=Long(10,11)&subset=Lat(50,51)&subsettingcrs=epsg:4326&SCALESIZE=i(64),j(64)",
                wcs.Format(box));
        }

        [Fact]
        public void TileUrlTemplatesWriteTheBoxWithDecimalPointsInACommaCulture()
        {
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // German culture uses a comma as its decimal separator, so 10.25 written with the
            // current culture would become "10,25" and run into the commas that separate the bbox
            // values.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var box = new GeoBoundingBox(new LatLon(50.5, 10.25), new LatLon(51, 11));
                Assert.Contains("&bbox=10.25,50.5,11,51&", new WmsUrlTemplateFormatter("http://127.0.0.1:8080/wms?layers=dem", 256, null).Format(box));
                Assert.Contains("&subset=Long(10.25,11)&subset=Lat(50.5,51)&", new WcsUrlTemplateFormatter("http://127.0.0.1:8080/wcs?coverage=dem", 64).Format(box));
            }
            finally
            {
                // The culture is per thread and process-wide for the test run, so it has to be
                // restored even when an assertion fails.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }
            [Fact]
        public void NetcodeProfilerCountsTheBytesOfEachNamedSample()
        {
            // BeginSample/EndSample are editor-only ([Conditional("UNITY_EDITOR")]): called here
            // the way an editor build's serializer would call them.
            var begin = typeof(NetcodeProfiler).GetMethod(nameof(NetcodeProfiler.BeginSample))!.MakeGenericMethod(typeof(BufferSerializerWriter));
            var end = typeof(NetcodeProfiler).GetMethod(nameof(NetcodeProfiler.EndSample))!.MakeGenericMethod(typeof(BufferSerializerWriter));
            NetcodeProfiler.Clear();
            using var writer = new FastBufferWriter(256, Allocator.Temp);
            var serializer = new BufferSerializer<BufferSerializerWriter>(new BufferSerializerWriter(writer));
            var location = new NetworkLocation { Latitude = 32.0853, Longitude = 34.7818, Altitude = 42.5f };

            // With recording off, a full begin, serialize and end sequence must leave no named
            // child counter.
            NetcodeProfiler.Record = false;
            begin.Invoke(null, new object[] { serializer, "Location" });
            location.NetworkSerialize(serializer);
            end.Invoke(null, new object[] { serializer });
            Assert.Empty(NetcodeProfiler.WriteCounter.Children);

            NetcodeProfiler.Record = true;
            try
            {
                // The writer's position before the loop lets the test compare the profiler's byte
                // count with the bytes actually written.
                var before = writer.Position;
                for (int i = 0; i < 2; i++)
                {
                    begin.Invoke(null, new object[] { serializer, "Location" });
                    location.NetworkSerialize(serializer);
                    end.Invoke(null, new object[] { serializer });
                }
                var counter = NetcodeProfiler.WriteCounter.Children["Location"];
                Assert.Equal(2, counter.NumCalls);
                // Two identical serializations give two calls, and their byte total must equal the
                // writer's growth; the root total equals the child total because Location is its
                // only child.
                Assert.Equal(writer.Position - before, counter.TotalBytesSerialized);
                Assert.Equal(counter.TotalBytesSerialized, NetcodeProfiler.WriteCounter.TotalBytesSerialized);
                Assert.Equal(counter.MinBytesPerCall, counter.MaxBytesPerCall);
            }
            finally
            {
                // Recording and the counters are static, so both are reset here to keep later
                // tests from seeing this test's samples.
                NetcodeProfiler.Record = false;
                NetcodeProfiler.Clear();
            }
        }
    }
}
