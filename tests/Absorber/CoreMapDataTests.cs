/*
 * Checks map-data conversions in both directions: GeoJSON text into a keyed collection of
 * networked features and back, the length and area measured on those features, the live
 * active-feature stream read from JSON, and the byte forms that map properties and feature
 * collections take through Netcode buffers. Each test builds its input from an inline JSON string
 * or from objects, passes it through a conversion and its inverse where there is one, and compares
 * the keys, counts and values on the way back. A step of 0.009 degrees at the equator is about 1
 * km, which sets the expected lengths and areas.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Services.NatoSymbology;
using Unity.Collections;
using Unity.Netcode;
using Cysharp.Threading.Tasks;
using Xunit;

namespace Tests.Absorber
{
    // Map data of 030: GeoJSON into networked features and back, their length and area, and the
    // live active-features stream.
    [Collection(AbsorberEngineCollection.Name)]
    public class CoreMapDataTests : AbsorberEngineTest
    {
        // About 1 km east-west and 1 km north-south near the equator.
        private const string GeoJson =
            "{\"type\":\"FeatureCollection\",\"features\":[" +
            "{\"type\":\"Feature\",\"properties\":{\"id\":\"7\",\"name\":\"Route\"}," +
            "\"geometry\":{\"type\":\"LineString\",\"coordinates\":[[0.0,0.0],[0.009,0.0],[0.009,0.009]]}}," +
            "{\"type\":\"Feature\",\"properties\":{\"id\":\"8\",\"name\":\"Field\"}," +
            "\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[0.0,0.0],[0.009,0.0],[0.009,0.009],[0.0,0.009],[0.0,0.0]]]}}," +
            "{\"type\":\"Feature\",\"properties\":{\"id\":\"8\",\"name\":\"Duplicate\"}," +
            "\"geometry\":{\"type\":\"Point\",\"coordinates\":[1.0,1.0]}}]}";

        [Fact]
        public void GeoJsonBecomesNetworkedFeaturesWithLengthAndArea()
        {
            // The collection is keyed by the id property, so the point that reuses id "8" is
            // dropped, the first feature with that id (Field) is kept, and two entries remain.
            var collection = NetTopologySuiteExtensions.Deserialize(GeoJson).ToDynamicFeatureCollection();
            Assert.Equal(2, collection.Count);

            var route = collection.Values.Single(f => f.Properties.NameProperty.Name.ToString() == "Route");
            var field = collection.Values.Single(f => f.Properties.NameProperty.Name.ToString() == "Field");
            Assert.Equal(DynamicFeatureGeometryType.Line, route.Geometry.GeometryType);
            // The route has two legs of about 1 km, 0.009 degrees east and then 0.009 degrees
            // north, so its length is about 2 in the method's units.
            Assert.InRange(route.CalculateGeometryLength(), 1.99f, 2.01f);
            // A line has no area, and the method is expected to return -1 for it.
            Assert.Equal(-1, route.CalculateGeometryArea());
            Assert.InRange(field.CalculateGeometryArea(), 0.99f, 1.01f);

            // Writing the collection back out and parsing it again must give the same keys.
            var json = Await(collection.Values.ToGeoJsonString(CancellationToken.None));
            var again = NetTopologySuiteExtensions.Deserialize(json).ToDynamicFeatureCollection();
            Assert.Equal(collection.Keys, again.Keys);
            Assert.Contains("Field", json);
        }

        [Fact]
        public void APolygonWithAHoleIsKeptByItsOuterRingAndExportsAgain()
        {
            const string yard =
                "{\"type\":\"FeatureCollection\",\"features\":[{\"type\":\"Feature\",\"properties\":{\"id\":\"9\",\"name\":\"Yard\"}," +
                "\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[0.0,0.0],[0.009,0.0],[0.009,0.009],[0.0,0.009],[0.0,0.0]]," +
                "[[0.003,0.003],[0.006,0.003],[0.006,0.006],[0.003,0.003]]]}}]}";
            var collection = NetTopologySuiteExtensions.Deserialize(yard).ToDynamicFeatureCollection();
            // Only the outer ring's five positions, including the closing one, are kept; the four
            // points of the inner hole are not among them.
            Assert.Equal(5, collection.Values.Single().Geometry.Positions.Length);

            var json = Await(collection.Values.ToGeoJsonString(CancellationToken.None));
            Assert.Equal(collection.Keys, NetTopologySuiteExtensions.Deserialize(json).ToDynamicFeatureCollection().Keys);
        }

        [Fact]
        public void ActiveFeaturesAreReadFromTheLiveStream()
        {
            const string json = "{\"features\":[" +
                "{\"type\":\"feature\",\"properties\":{\"id\":\"uav-1\",\"name\":\"Scout\",\"desc\":\"east gate\",\"sidc\":\"10031000001211000000\"}," +
                "\"geometry\":{\"type\":\"point\",\"coordinates\":[34.78,32.08,120.5]}}," +
                "{\"type\":\"feature\",\"properties\":{\"id\":\"uav-2\",\"name\":\"Relay\",\"desc\":\"\",\"sidc\":\"bad\"}," +
                "\"geometry\":{\"type\":\"point\",\"coordinates\":[[35.0,31.0]]}}]}";
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));

            // Each feature's coordinates come as longitude, latitude and then an optional
            // altitude, and a nested array of vertices is also accepted.
            var collection = Await(ActiveFeatureCollectionExtensions.FromStream(stream));
            var features = collection.Features.ToArray();
            Assert.Equal(2, features.Length);

            var scout = features[0];
            Assert.Equal("uav-1", scout.Properties.Id.ToString());
            Assert.Equal("Scout", scout.Properties.Name.ToString());
            // The test expects this code to read as a Friend identity.
            Assert.Equal(SymbolStandardIdentity.Friend, scout.Properties.Sidc.GetStandardIdentity());
            Assert.Equal(32.08, scout.Geometry.Coordinates.Lat);
            Assert.Equal(34.78, scout.Geometry.Coordinates.Lon);
            Assert.True(scout.Geometry.Coordinates.HasAlt);
            Assert.Equal(120.5f, scout.Geometry.Coordinates.Alt);
            // The two features are expected to get different Id values.
            Assert.NotEqual(features[1].Id, scout.Id);

            // A single nested vertex gives the same position as a flat pair: latitude 31 comes
            // from the second value.
            Assert.Equal(31.0, features[1].Geometry.Coordinates.Lat);
            Assert.False(features[1].Geometry.Coordinates.HasAlt);
            // An unreadable code leaves the default value rather than failing the whole stream.
            Assert.Equal(default, features[1].Properties.Sidc);
        }

        [Fact]
        public void AFeatureGivenAsSeveralVerticesStandsAtTheFirstWithoutAnAltitude()
        {
            const string json = "{\"features\":[" +
                "{\"type\":\"feature\",\"properties\":{\"id\":\"route-1\",\"name\":\"Patrol\",\"desc\":\"\",\"sidc\":\"\"}," +
                "\"geometry\":{\"type\":\"point\",\"coordinates\":[[35.0,31.0],[36.0,32.0]]}}]}";
            using var stream = new MemoryStream(Encoding.UTF8.GetBytes(json));

            // Only the first vertex is used for the position; the second vertex sets nothing.
            var route = Assert.Single(Await(ActiveFeatureCollectionExtensions.FromStream(stream)).Features);
            Assert.Equal(35.0, route.Geometry.Coordinates.Lon);
            Assert.Equal(31.0, route.Geometry.Coordinates.Lat);
            // The second vertex's longitude is no altitude.
            Assert.False(route.Geometry.Coordinates.HasAlt);
            // With no altitude, Alt stays zero.
            Assert.Equal(0f, route.Geometry.Coordinates.Alt);
        }

        [Fact]
        public void MapLocatablePropertiesTravelAsMemoryPackBytes()
        {
            var sender = new MapLocatableProperties();
            int dirty = 0;
            sender.OnSetDirty += () => dirty++;
            // Each property update raises OnSetDirty once, giving 3 after the three updates.
            sender.UpdateValueOfProperty(new MapLocatableNameProperty { Name = "Scout" });
            sender.UpdateValueOfProperty(new MapLocatableCountProperty { Count = 3 });
            sender.UpdateValueOfProperty(new MapLocatableColorProperty { Color = new UnityEngine.Color(1, 0.5f, 0, 1) });
            Assert.Equal(3, dirty);

            // Sent as a NetworkVariable value through Netcode's buffers.
            MapPropertiesNetworkSerialized wire = sender.Properties;
            using var writer = new FastBufferWriter(1024, Allocator.Temp, 65536);
            // The writer starts at 1 KiB and may grow to 64 KiB, so the whole property set fits in
            // a single write.
            writer.WriteNetworkSerializable(in wire);
            using var reader = new FastBufferReader(writer, Allocator.Temp);
            reader.ReadNetworkSerializable(out MapPropertiesNetworkSerialized received);

            var receiver = new MapLocatableProperties();
            int updates = 0, echoed = 0;
            receiver.OnPropertiesUpdated += () => updates++;
            receiver.OnSetDirty += () => echoed++;
            // With setDirty false, the receiver applies the whole set, raising OnPropertiesUpdated
            // once and never OnSetDirty, so received data is not marked to be sent back.
            receiver.UpdateProperties(received, setDirty: false);
            Assert.Equal(1, updates);
            Assert.Equal(0, echoed);
            Assert.Equal(1, receiver.UpdateCount);
            Assert.Equal("Scout", receiver.GetValueOfProperty<MapLocatableNameProperty>().Name);
            Assert.True(receiver.TryGetValueOfProperty(out MapLocatableCountProperty count));
            Assert.Equal(3, count.Count);
            Assert.Equal(0.5f, receiver.GetValueOfProperty<MapLocatableColorProperty>().Color.g);
            // A property the sender never set is absent after the transfer.
            Assert.False(receiver.HasProperty<MapLocatableImageUrlProperty>());

            // A clone shares nothing with the live set.
            var clone = receiver.Clone();
            // Changing the count on the clone must leave the receiver's count at 3.
            clone.UpdateValueOfProperty(new MapLocatableCountProperty { Count = 9 });
            Assert.Equal(3, receiver.GetValueOfProperty<MapLocatableCountProperty>().Count);
        }
            [Fact]
        public void FeatureCollectionsTravelAsFlatGeobufBytes()
        {
            // This collection holds all three parsed features, unkeyed, so the duplicate id is
            // kept as well.
            var sent = new FullNetworkFeatureCollection { Features = NetTopologySuiteExtensions.Deserialize(GeoJson) };
            // The 1 MiB upper limit lets the writer grow to hold the encoded collection.
            using var writer = new FastBufferWriter(1024, Allocator.Temp, 1 << 20);
            writer.WriteNetworkSerializable(in sent);
            using var reader = new FastBufferReader(writer, Allocator.Temp);
            reader.ReadNetworkSerializable(out FullNetworkFeatureCollection received);

            Assert.Equal(3, received.Features.Count);
            Assert.Equal("Polygon", received.Features[1].Geometry.GeometryType);
            // The polygon's third coordinate is (0.009, 0.009), checked to nine decimals.
            Assert.Equal(0.009, received.Features[1].Geometry.Coordinates[2].X, 9);
            Assert.Equal(1.0, received.Features[2].Geometry.Coordinate.Y, 9);

            // Bytes that are not FlatGeobuf leave no collection.
            using var junkWriter = new FastBufferWriter(64, Allocator.Temp);
            // These four bytes are written as an array through Netcode and do not form a
            // FlatGeobuf collection.
            junkWriter.WriteValueSafe(new byte[] { 1, 2, 3, 4 });
            using var junkReader = new FastBufferReader(junkWriter, Allocator.Temp);
            // Reading bytes that are not a collection is expected not to throw and to leave
            // Features null.
            junkReader.ReadNetworkSerializable(out FullNetworkFeatureCollection junk);
            Assert.Null(junk.Features);
        }
    }
}
