/*
 * Gathers helpers for NetTopologySuite GeoJSON features. It converts GeoJSON text to and from
 * feature collections, either inline or on a dedicated thread polled from Unity's player loop. It
 * reads and writes feature attributes by name, converts between coordinates and the app's location
 * types, and reads or replaces a geometry's coordinate sequences by sub-geometry index. One lazily
 * built geometry factory creates the geometries built here, and a lazily built logger, reset on
 * subsystem registration, records attribute conversion failures. The async methods share a
 * ThreadedJsonLoader with their worker thread, and the loader sets Finished after its work whether
 * or not that work succeeded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using Microsoft.Extensions.Logging;
using NetTopologySuite;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using NetTopologySuite.Features;
using Newtonsoft.Json;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Location = _Absorber.Core.Maps.Locations.Location;

namespace _Absorber.Core.Maps.GeoJson.Core
{
    [AbsLog]
    public static class NetTopologySuiteExtensions
    {
        /// <summary>
        /// Built on first use from the NetTopologySuite default services, so merely loading the
        /// class creates no factory.
        /// </summary>
        static readonly Lazy<GeometryFactory> FactoryLazy = new( () => NtsGeometryServices.Instance.CreateGeometryFactory());
        
        /// <summary>
        /// Writer output leaves out null-valued members and is indented.
        /// </summary>
        private static readonly JsonSerializerSettings SerializerSettings = new()
        {
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.Indented
        };

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger(nameof(NetTopologySuiteExtensions)));

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at subsystem registration, before scenes load. When a logger was already created in
        /// this domain, a fresh Lazy replaces it, so the next Logger access asks ZLog again instead
        /// of reusing the earlier instance.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger(nameof(NetTopologySuiteExtensions)));
            }
        }

        private static GeometryFactory Factory => FactoryLazy.Value;

        public static FeatureCollection Deserialize(this string json)
        {
            // Assigns a static setting on GeoJsonSerializer, so the request for three ordinates, Z
            // included, also holds for later uses outside this call.
            GeoJsonSerializer.Dimension = 3;
            var reader = new GeoJsonReader();
            return reader.Read<FeatureCollection>(json);
        }

        public static string Serialize(this FeatureCollection collection)
        {
            var reader = new GeoJsonWriter()
            {
                Dimension = 3,
                SerializerSettings = SerializerSettings
            };
            
            return reader.Write(collection);
        }

        /// <summary>
        /// Parses on a new named thread while this method checks Finished or cancellation on each
        /// Update frame. SuppressCancellationThrow lets cancellation end the wait without an
        /// exception, and the worker is then aborted. The caller receives null when parsing failed
        /// or was cancelled before completing, since Collection is only set on success.
        /// </summary>
        public static async UniTask<FeatureCollection> DeserializeAsync(this string json,
            CancellationToken token)
        {
            ThreadedJsonLoader loader = new ThreadedJsonLoader(json);
            var thread = new Thread(loader.Deserialize)
            {
                Name = "Async Geo-json Deserializer"
            };
            
            thread.Start();
            await UniTask.WaitUntil(() => loader.Finished || token.IsCancellationRequested, PlayerLoopTiming.Update, token).SuppressCancellationThrow();
            // Failsafe if the task is cancelled but the deserializer hasn't finished yet, just kill it
            if (token.IsCancellationRequested || !loader.Finished)
            {
                thread.Abort();
            }
            return loader.Collection!;
        }
        
        /// <summary>
        /// Same flow as DeserializeAsync with the writer on the worker; this loader starts with
        /// Json null, so a failed or cancelled run yields null.
        /// </summary>
        public static async UniTask<string> SerializeAsync(this FeatureCollection collection, 
            CancellationToken token)
        {
            ThreadedJsonLoader loader = new ThreadedJsonLoader(collection);
            var thread = new Thread(loader.Serialize)
            {
                Name = "Async Geo-json Serializer"
            };
            
            thread.Start();
            await UniTask.WaitUntil(() => loader.Finished || token.IsCancellationRequested, PlayerLoopTiming.Update, token).SuppressCancellationThrow();
            // Failsafe if the task is cancelled but the serializer hasn't finished yet, just kill it
            if (token.IsCancellationRequested || !loader.Finished)
            {
                thread.Abort();
            }
            return loader.Json!;
        }

        /// <summary>
        /// Casts with no conversion: a stored long 5 read as int fails the unboxing cast and yields
        /// defaultValue, as do a missing key and any exception from the table.
        /// </summary>
        public static T GetValueOrDefault<T>(this IAttributesTable table, string key, T defaultValue)
        {
            try
            {
                int index = table.GetKeyIndex(key);
                return index < 0 ? defaultValue : (T)table.GetValues()[index];
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Unlike GetValueOrDefault this converts through Convert.ChangeType in the invariant
        /// culture, so a long 5 read as int gives 5 and a double 0.5 read as string gives "0.5";
        /// conversion failures are logged and return false.
        /// </summary>
        public static bool TryGetValue<T>(this IAttributesTable table, string key, out T value)
        {
            try
            {
                value = default!;
                // A missing key returns false without logging; only failures after the key is
                // found reach the catch.
                if (table.GetKeyIndex(key) < 0)
                    return false;

                var rawValue = table[key];
                Type targetType = typeof(T);

                // An exact type match skips ChangeType; a null stored value fails on GetType and
                // lands in the catch, returning false.
                if (rawValue.GetType() == targetType)
                {
                    value = (T)rawValue;
                    return true;
                }
                else
                {
                    value = (T)Convert.ChangeType(rawValue, targetType, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.ZLogError($"Error parsing attribute table for feature!\n{e}");
                value = default!;
                return false;
            }
        }

        public static bool ContainsKey(this IAttributesTable table, string key)
        {
            return table.GetKeyIndex(key) >= 0;
        }

        public static void AddCustomTag(this IFeature feature, string tag)
        {
            // Stores the tag under the fixed AbsTag attribute that TryGetCustomTag reads back.
            feature.Attributes.Add("AbsTag", tag);
        }

        public static void SetFeatureId(this IFeature feature, object idValue)
        {
            // In our case we don't care about id clashes, geojson specifications command that it should be unique
            // per *geo-json*, and we don't touch geojsons here since we store each feature in memory
            //  See: https://datatracker.ietf.org/doc/html/rfc7946#section-3.2
            int kIndex = feature.Attributes.GetKeyIndex("id");
            // Overwrites an existing id in place and adds the key only when absent, so the call
            // works whether or not the feature already has an id.
            if (kIndex >= 0)
            {
                feature.Attributes["id"] = idValue;
            }
            else
            {
                feature.Attributes.Add("id", idValue);
            }
        }
        
        public static bool TryGetCustomTag(this IFeature feature, out string tagValue)
        {
            // Goes through the converting TryGetValue, so a numeric tag 7 comes back as "7"; a
            // missing tag gives an empty string and false.
            bool result = feature.Attributes.TryGetValue("AbsTag", out string? value);
            tagValue = result ?  value! : string.Empty;
            return result;
        }

        public static bool TryGetOptionalId(this IFeature feature, out object keyValue)
        {
            bool result = feature.Attributes.TryGetValue("id", out object? value);
            keyValue = result ?  value! : null!;
            return result;
        }
        
        /// <summary>
        /// Scans the attribute names linearly with case-sensitive ordinal comparison and returns
        /// the first matching position. It returns -1 when the table reports no names or none
        /// match. GetValueOrDefault uses the returned position to index GetValues.
        /// </summary>
        private static int GetKeyIndex(this IAttributesTable table, string key)
        {
            string[]? keyValues = table.GetNames();
            if (keyValues == null) 
                return -1;
            
            int i = 0;
            while (i < keyValues.Length)
            {
                if(keyValues[i] == key) 
                    break;
                i++;
            }
            
            if (i < keyValues.Length) 
                return i;
            
            return -1;
        }

        

        #region Coordinate
        
        // Polygon extensions
        public static bool HasAlt(this Coordinate coord)
        {
            // NetTopologySuite marks a missing ordinate with NaN, so a NaN Z means the coordinate
            // carries no altitude.
            return !double.IsNaN(coord.Z);
        }
        
        public static bool HasMComponent(this Coordinate coord)
        {
            return !double.IsNaN(coord.M);
        }
        
        public static float GetAlt(this Coordinate coord)
        {
            return (float)(coord.HasAlt() ? coord.Z : 0);
        }
        
        /// <summary>
        /// Prefers the M ordinate as relative altitude and falls back to absolute altitude: Z 12
        /// with NaN M gives 12, and NaN for both gives 0.
        /// </summary>
        public static float GetRelativeAlt(this Coordinate coord)
        {
            return (float)(coord.HasMComponent() ? coord.M : coord.GetAlt());
        }
        
        /// <summary>
        /// GeoJSON order puts longitude in X and latitude in Y, so the axes swap on the way into
        /// Location.
        /// </summary>
        public static Location CoordinateToLocation(this Coordinate coord)
        {
            return new Location()
            {
                Latitude = coord.Y,
                Longitude = coord.X,
                Altitude = coord.GetAlt(),
                RelativeAltitude = coord.GetRelativeAlt()
            };
        }
        
        /// <summary>
        /// Unlike CoordinateToLocation, this sets no relative altitude.
        /// </summary>
        public static NetworkLocation CoordinateToNetLocation(this Coordinate coord)
        {
            return new NetworkLocation()
            {
                Latitude = coord.Y,
                Longitude = coord.X,
                Altitude = coord.GetAlt()
            };
        }
        
        public static LatLon CoordinateToLatLon(this Coordinate coord)
        {
            return new LatLon(coord.Y, coord.X);
        }
        
        public static LatLonAlt CoordinateToLatLonAlt(this Coordinate coord)
        {
            return new LatLonAlt(coord.Y, coord.X, coord.GetAlt());
        }
        
        /// <summary>
        /// With useAlt false the coordinate's existing Z is left as it was, not cleared.
        /// </summary>
        public static void LoadLocationToCoordinate(this Coordinate coord, Location location, bool useAlt = true)
        {
            coord.X = location.Longitude;
            coord.Y = location.Latitude;
            if (useAlt)
            {
                coord.Z = location.Altitude;
            }
        }

        /// <summary>
        /// Writes into the sequence at index through SetOrdinate, with the same longitude-to-X and
        /// latitude-to-Y order and the same useAlt rule as LoadLocationToCoordinate.
        /// </summary>
        public static void SetCoordinate(this CoordinateSequence sequence, int index, Location location, bool useAlt = true)
        {
            sequence.SetOrdinate(index, Ordinate.X, location.Longitude);
            sequence.SetOrdinate(index, Ordinate.Y, location.Latitude);
            if (useAlt)
            {
                sequence.SetOrdinate(index, Ordinate.Z, location.Altitude);
            }
        }
        
        #endregion Coordinate
        
        #region Geometry

        /// <summary>
        /// Flattens a geometry into its coordinate sequences in order: a polygon gives its shell
        /// and then each hole, and multi types and collections recurse over their members. For a
        /// single Polygon, list index 0 is the shell and index n is hole n-1, which matches
        /// subGeoIndex in UpdateSubGeometry. A MultiPolygon with holes yields more entries than it
        /// has polygons, so there the list indices count rings, not members.
        /// </summary>
        public static List<CoordinateSequence> GetCoordinateSequences(this Geometry geometry)
        {
            List<CoordinateSequence> result = new();
            switch (geometry.OgcGeometryType)
            {
                case OgcGeometryType.Point:
                {
                    Point point = (Point)geometry;
                    result.Add(point.CoordinateSequence);
                    break;
                }
                case OgcGeometryType.LineString:
                {
                    LineString lineString = (LineString)geometry;
                    result.Add(lineString.CoordinateSequence);
                    break;
                }
                case OgcGeometryType.Polygon:
                {
                    Polygon polygon = (Polygon)geometry;
                    result.Add(polygon.ExteriorRing.CoordinateSequence);
                    foreach (LinearRing ring in polygon.Holes)
                    {
                        result.Add(ring.CoordinateSequence);
                    }

                    break;
                }
                case OgcGeometryType.MultiPoint:
                {
                    foreach (var subGeometry in ((MultiPoint)geometry).Geometries)
                    {
                        result.AddRange(GetCoordinateSequences(subGeometry));
                    }
                    break;
                }
                case OgcGeometryType.MultiLineString:
                {
                    MultiLineString multiLine = (MultiLineString)geometry;
                    foreach (var subGeometry in multiLine.Geometries)
                    {
                        result.AddRange(GetCoordinateSequences(subGeometry));
                    }
                    break;
                }
                case OgcGeometryType.MultiPolygon:
                {
                    MultiPolygon multiLine = (MultiPolygon)geometry;
                    foreach (var subGeometry in multiLine.Geometries)
                    {
                        result.AddRange(GetCoordinateSequences(subGeometry));
                    }
                    break;
                }
                case OgcGeometryType.GeometryCollection:
                {
                    GeometryCollection multiLine = (GeometryCollection)geometry;
                    foreach (var subGeometry in multiLine.Geometries)
                    {
                        result.AddRange(GetCoordinateSequences(subGeometry));
                    }
                    break;
                }
                // Curve, surface and TIN types, and any value not listed, end here and throw.
                case OgcGeometryType.CircularString:
                case OgcGeometryType.CurvePolygon:
                case OgcGeometryType.MultiCurve:
                case OgcGeometryType.MultiSurface:
                case OgcGeometryType.Curve:
                case OgcGeometryType.Surface:
                case OgcGeometryType.PolyhedralSurface:
                case OgcGeometryType.TIN:
                default:
                    throw new ArgumentException("OgcGeometryType was a non instantiable! The geometry was invalid");
            }

            return result;
        }

        public static void UpdateSubGeometry(this IFeature feature, IEnumerable<Coordinate> coords, int subGeoIndex = 0)
        {
            // Copies the coordinates into a new sequence from the shared factory, then builds the
            // geometry through the sequence overload.
            var sequence = Factory.CoordinateSequenceFactory.Create(coords.ToArray());
            feature.UpdateSubGeometry(sequence, subGeoIndex);
        }
        
        /// <summary>
        /// Picks the shape the sequence must take from the type of the feature's current geometry:
        /// a member of a multi type, a ring for a polygon, or the whole geometry for a point or
        /// line. A polygon's sequence must be closed to form a LinearRing, and a MultiPolygon
        /// member is built as a polygon with no holes.
        /// </summary>
        public static void UpdateSubGeometry(this IFeature feature, CoordinateSequence sequence, int subGeoIndex = 0)
        {
            Geometry newGeometry;
            switch (feature.Geometry.OgcGeometryType)
            {
                case OgcGeometryType.Point:
                {
                    newGeometry = Factory.CreatePoint(sequence);
                    break;
                }
                case OgcGeometryType.LineString:
                {
                    newGeometry = Factory.CreateLineString(sequence);
                    break;
                }
                case OgcGeometryType.Polygon:
                {
                    newGeometry = Factory.CreateLinearRing(sequence); // This is a sub-geometry for a polygon
                    break;
                }
                case OgcGeometryType.MultiPoint:
                {
                    newGeometry = Factory.CreatePoint(sequence);
                    break;
                }
                case OgcGeometryType.MultiLineString:
                {
                    newGeometry = Factory.CreateLineString(sequence);
                    break;
                }
                case OgcGeometryType.MultiPolygon:
                {
                    newGeometry = Factory.CreatePolygon(sequence);
                    break;
                } 
                case OgcGeometryType.GeometryCollection:
                {
                    // Collection members can be of any type, so a bare sequence gives no way to
                    // choose one; the Geometry overload accepts collections.
                    throw new ArgumentException("Cannot build a generic geometry!");
                }
                case OgcGeometryType.CircularString:
                case OgcGeometryType.CurvePolygon:
                case OgcGeometryType.MultiCurve:
                case OgcGeometryType.MultiSurface:
                case OgcGeometryType.Curve:
                case OgcGeometryType.Surface:
                case OgcGeometryType.PolyhedralSurface:
                case OgcGeometryType.TIN:
                default:
                    throw new ArgumentException("OgcGeometryType was a non instantiable! The geometry was invalid");
            }

            feature.UpdateSubGeometry(newGeometry, subGeoIndex);
        }

        /// <summary>
        /// Replaces one member of the feature's geometry and assigns a newly built geometry to
        /// feature.Geometry. For Point and LineString, subGeoIndex is ignored and the whole
        /// geometry becomes newSubGeo, whatever its type. Other types treat the index as a member
        /// position, and an index outside the member array throws IndexOutOfRangeException.
        /// </summary>
        public static void UpdateSubGeometry(this IFeature feature, Geometry newSubGeo, int subGeoIndex = 0)
        {
            switch (feature.Geometry.OgcGeometryType)
            {
                case OgcGeometryType.Point:
                {
                    feature.Geometry = newSubGeo;
                    break;
                }
                case OgcGeometryType.LineString:
                {
                    feature.Geometry = newSubGeo;
                    break;
                }
                case OgcGeometryType.Polygon:
                {
                    var poly = (Polygon)feature.Geometry;
                    
                    LinearRing shell = poly.Shell;
                    LinearRing[] holes = poly.Holes;
                    // Index 0 is the shell and index n replaces hole n-1, the same order
                    // GetCoordinateSequences uses. A geometry that is not already a ring is
                    // rebuilt from its coordinates, which must close. Example: for a polygon with
                    // two holes, subGeoIndex 2 replaces the second hole.
                    if (subGeoIndex == 0)
                    {
                        if (newSubGeo is LinearRing outer)
                        {
                            shell = outer;
                        }
                        else
                        {
                            shell = Factory.CreateLinearRing(newSubGeo.Coordinates);
                        }
                    }
                    else
                    {
                        if (newSubGeo is LinearRing inner)
                        {
                            holes[subGeoIndex - 1] = inner;
                        }
                        else
                        {
                            holes[subGeoIndex - 1] = Factory.CreateLinearRing(newSubGeo.Coordinates);
                        }
                    }

                    feature.Geometry = Factory.CreatePolygon(shell, holes);

                    return;
                }
                case OgcGeometryType.MultiPoint:
                {
                    MultiPoint multiPoint = (MultiPoint)feature.Geometry;
                    var points = multiPoint.Geometries.Select(x => (Point)x).ToArray();
                    // A non-point replacement keeps only its Coordinate, so a line from (0,0) to
                    // (1,1) becomes a point at (0,0).
                    if (newSubGeo is Point p)
                    {
                        points[subGeoIndex] = p;
                    }
                    else
                    {
                        points[subGeoIndex] = Factory.CreatePoint(newSubGeo.Coordinate);
                    }
                    
                    feature.Geometry = Factory.CreateMultiPoint(points);
                    break;
                }
                case OgcGeometryType.MultiLineString:
                {
                    MultiLineString multiLine = (MultiLineString)feature.Geometry;
                    var lines = multiLine.Geometries.Select(x => (LineString)x).ToArray();
                    // Any other geometry becomes a line through all of its coordinates in order.
                    if (newSubGeo is LineString l)
                    {
                        lines[subGeoIndex] = l;
                    }
                    else
                    {
                        lines[subGeoIndex] = Factory.CreateLineString(newSubGeo.Coordinates);
                    }
                    
                    feature.Geometry = Factory.CreateMultiLineString(lines);
                    break;
                }
                case OgcGeometryType.MultiPolygon:
                {
                    MultiPolygon multiLine = (MultiPolygon)feature.Geometry;
                    var polys = multiLine.Geometries.Select(x => (Polygon)x).ToArray();
                    // Any other geometry becomes a polygon without holes whose shell is its
                    // coordinates, which must close.
                    if (newSubGeo is Polygon poly)
                    {
                        polys[subGeoIndex] = poly;
                    }
                    else
                    {
                        polys[subGeoIndex] = Factory.CreatePolygon(newSubGeo.Coordinates);
                    }
                    
                    feature.Geometry = Factory.CreateMultiPolygon(polys);
                    break;
                }
                case OgcGeometryType.GeometryCollection:
                {
                    GeometryCollection multiLine = (GeometryCollection)feature.Geometry;
                    var geos = multiLine.Geometries;
                    
                    // Any geometry type is accepted as a member; the array returned by Geometries
                    // is set at the index and wrapped in a new collection.
                    geos[subGeoIndex] = newSubGeo;
                    
                    feature.Geometry = Factory.CreateGeometryCollection(geos);
                    break;
                }
                case OgcGeometryType.CircularString:
                case OgcGeometryType.CurvePolygon:
                case OgcGeometryType.MultiCurve:
                case OgcGeometryType.MultiSurface:
                case OgcGeometryType.Curve:
                case OgcGeometryType.Surface:
                case OgcGeometryType.PolyhedralSurface:
                case OgcGeometryType.TIN:
                default:
                    throw new ArgumentException("OgcGeometryType was a non instantiable! The geometry was invalid");
            }
        }
        
        #endregion Geometry
        
        /// <summary>
        /// Holds the state shared between a waiting async method and its worker thread. The input
        /// comes in through the constructor and the result goes back in Json or Collection.
        /// Finished turns true in a finally block after success or failure, and the polling loop
        /// waits for that flag.
        /// </summary>
        class ThreadedJsonLoader
        {
            public string? Json;
            public FeatureCollection? Collection;
            public bool Finished;

            public ThreadedJsonLoader(string json)
            {
                Json = json;
            }
            public ThreadedJsonLoader(FeatureCollection collection)
            {
                Collection = collection;
            }
        
            /// <summary>
            /// Parse errors are logged to the Unity console and leave Collection null.
            /// </summary>
            public void Deserialize()
            {
                try
                {
                    this.Collection = NetTopologySuiteExtensions.Deserialize(Json!);
                }
                catch (Exception e)
                {
                    Debug.LogError($"{e}");
                }
                finally
                {
                    this.Finished = true;
                }
            }
            
            /// <summary>
            /// Writing follows the same rule: failures are logged and leave Json null.
            /// </summary>
            public void Serialize()
            {
                try
                {
                    this.Json = NetTopologySuiteExtensions.Serialize(Collection!);
                }
                catch (Exception e)
                {
                    Debug.LogError($"{e}");
                }
                finally
                {
                    this.Finished = true;
                }
            }
        }
    }
}
