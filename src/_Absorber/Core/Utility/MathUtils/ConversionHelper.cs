/*
 * Converts between Earth coordinate systems and measures geometry between locations. Its
 * conversions cover geodetic latitude/longitude/altitude, ECEF, spherical/pseudo Mercator, Unity
 * and proto quaternion axes, and text coordinate strings parsed or formatted through
 * CoordinateSharp. ECEF and geodetic math round-trip through LlaToEcef and EcefToGeodetic, and the
 * midpoint helper uses the two together. Distance, bearing and local-offset helpers share one
 * haversine and initial-bearing pair, while reverse offsets use GeographicLib's ellipsoidal Direct
 * solution. The regexes, CoordinateSharp loaders, format options, logger and random generator are
 * static and created lazily on first use, and the mutable CurrentDatum chooses both the output and
 * the parse format for datum strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using CoordinateSharp;
using GeographicLib;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using Unity.Mathematics;
using UnityEngine;
using ZLinq;
using ZLogger;
using Location = _Absorber.Core.Maps.Locations.Location;
using UnsafeUtility = Unity.Collections.LowLevel.Unsafe.UnsafeUtility;

namespace _Absorber.Core.Utility.MathUtils
{
    [AbsLog("")]
    public static class ConversionHelper
    {
        private const double RMajor = 6378137.0;             // meters
        private const double RMinor = 6356752.3142;          // meters
        private const double Deg2Rad = Math.PI / 180.0;      // Convert degrees to radians
        public const double Rad2Deg = 180.0 / Math.PI;      // Convert radians to degrees
        /// <summary>
        /// The literal carries an f suffix, so the value is rounded to float before Math.Sqrt
        /// widens it back to double.
        /// </summary>
        private static readonly double Eccent = Math.Sqrt(0.00669438f);               // WGS84 eccentricity w/ numerical precision error not too bad
        private static readonly double Com = 0.5 * Eccent;
        /// <summary>
        /// E2 is the squared first eccentricity used by the geodetic-to-ECEF formulas; the literal
        /// 0.9933056200098622 used there equals 1 - E2.
        /// </summary>
        private const double E2 = 0.006694379990137799;
        private const double RRatio = 0.996647189328169;
        
        /// <summary>
        /// Matches two signed decimal numbers separated by whitespace, such as "12.5 -3", with no
        /// leading or trailing text.
        /// </summary>
        private static readonly Lazy<Regex> DecimalLazy = new(() => new Regex(@"^-?\d+(\.\d+)?\s+-?\d+(\.\d+)?$"));
        /// <summary>
        /// Matches an optional single letter from c-h or x-z, two digits, a letter, then two
        /// unsigned numbers, such as "33T 500000 4649776".
        /// </summary>
        private static readonly Lazy<Regex> UtmLazy = new(() => new Regex(@"^([c-hC-Hx-zX-Z]{1})?\d{2}[a-zA-Z]\s+\d+(\.\d+)?\s+\d+(\.\d+)?$"));
        /// <summary>
        /// Matches two runs of at least four digits separated by whitespace, with optional
        /// whitespace around them.
        /// </summary>
        private static readonly Lazy<Regex> FourDigitLazy = new(() => new Regex(@"^\s*\d{4,}\s+\d{4,}\s*$"));
        /// <summary>
        /// EagerLoad(false) stops CoordinateSharp from computing any extra conversions when a
        /// Coordinate is built, which keeps UTM-to-lat/long parsing cheap.
        /// </summary>
        private static readonly Lazy<EagerLoad> MinimalCoordinateLoaderLazy = new(() => new EagerLoad(false) { Extensions = new EagerLoad_Extensions(false), });
        /// <summary>
        /// Turns on UTM/MGRS, ECEF and WebMercator because DatumNetworkLocationToString reads
        /// coord.UTM, coord.ECEF and coord.WebMercator, and it turns off the celestial and
        /// cartesian work nothing here reads.
        /// </summary>
        private static readonly Lazy<EagerLoad> ParseCoordinateLoaderLazy = new(() => new EagerLoad() { Extensions = new EagerLoad_Extensions() { MGRS = true, Lunar_Cycle = false, Lunar_Eclipse = false, Solar_Cycle = false, Solar_Eclipse = false, Solstice_Equinox = false }, Cartesian = false, Celestial = false, ECEF = true, GEOREF = false, UTM_MGRS = true, WebMercator = true });
        private static readonly Lazy<CoordinateFormatOptions> CoordinateFormatterLazy = new(() => new CoordinateFormatOptions(){ Round = 6, Format = CoordinateFormatType.Decimal, Display_Leading_Zeros = false, Display_Trailing_Zeros = false, Position_First = false});
        /// <summary>
        /// Public and mutable, it decides the format used by both DatumNetworkLocationToString and
        /// DatumStringToNetworkLocation, so strings must be parsed under the same datum they were
        /// written in.
        /// </summary>
        public static Coordinate_Datum CurrentDatum = Coordinate_Datum.WGS84;
        private static Regex DecimalRegex => DecimalLazy.Value;
        private static Regex UtmRegex => UtmLazy.Value;
        private static Regex FourDigitRegex => FourDigitLazy.Value;
        
        private static EagerLoad MinimalCoordinateLoader => MinimalCoordinateLoaderLazy.Value;
        private static EagerLoad ParseCoordinateLoader => ParseCoordinateLoaderLazy.Value;
        private static CoordinateFormatOptions CoordinateFormat => CoordinateFormatterLazy.Value;

        private static readonly Lazy<System.Random> _globalRandomLazy = new(() => new System.Random());
        
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger("ConversionHelper"));

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Unity runs this at subsystem registration before scenes load; if static state survived
        /// from a previous session, the already-created logger Lazy is replaced so the next Logger
        /// access fetches a fresh logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger("ConversionHelper"));
            }
        }
        
        private static System.Random Random => _globalRandomLazy.Value;

        /// <summary>
        /// Maps (x, y, z, w) to (-z, -x, y, w); OsprotoToUnityQuaternion is its exact inverse, for
        /// example Unity (1, 2, 3, w) becomes (-3, -1, 2, w) and converts back to (1, 2, 3, w).
        /// </summary>
        public static quaternion UnityToOsprotoQuaternion(quaternion unityRot)
        {
            var ospRot = new quaternion
            {
                value = new float4()
                {
                    x = -unityRot.value.z,
                    y = -unityRot.value.x,
                    z = unityRot.value.y,
                    w = unityRot.value.w
                }
            };
            return ospRot;
        }
        
        public static quaternion OsprotoToUnityQuaternion(quaternion osprotoRot)
        {
            var unityRot = new quaternion
            {
                value = new float4()
                {
                    x = -osprotoRot.value.y,
                    y = osprotoRot.value.z,
                    z = -osprotoRot.value.x,
                    w = osprotoRot.value.w
                }
            };
            return unityRot;
        }
        
        /// <summary>
        /// Closed-form (Heikkinen) ECEF-to-geodetic solution that returns latitude and longitude in
        /// degrees and ellipsoidal height in meters as (lat, lon, h).
        /// </summary>
        public static double3 EcefToGeodetic(double x, double y, double z)
        {
            // Here a and b hold the squared semi-axes, not the axes themselves, so every later use
            // of a or b is a squared radius.
            var a = RMajor * RMajor;
            var b = RMinor * RMinor;

            var z2 = z * z;
            // e is the squared first eccentricity and ePrimeSquared the squared second
            // eccentricity, both derived from the squared axes.
            var e = (a - b) / a;
            var ePrimeSquared = (a - b) / b;
            var p = Math.Sqrt(x * x + y * y);

            var F = 54.0 * b * z2;
            var G = p * p + (1 - e) * z2 - e * (a - b);
            var c = (e * e * F * p * p) / (G * G * G);
            var s = Math.Pow((1 + c + Math.Sqrt(c * c + 2 * c)), (1.0 / 3.0));

            var P = s + 1 + 1 / s;
            var Q = F / (3 * P * P * G * G);
            var k = Math.Sqrt(1 + 2 * e * e * Q);

            var r0 = -(Q * e * p) / (1 + k) + Math.Sqrt(0.5 * a * (1 + 1 / k) - (Q * (1 - e) * z2) / (k * (1 + k)) - 0.5 * Q * p * p);
            var U = Math.Pow(p - e * r0, 2);
            // V and Z hold the solution's intermediate distances; Z feeds both the reduced z (zo)
            // and the height correction below.
            var V = Math.Sqrt(U + z2);
            var Z = Math.Sqrt(U + (1.0 - e) * z2);

            var zo = (b * z) / (RMajor * Z);

            var au = V * (1 - (b / (RMajor * Z)));
            // Latitude comes from atan, not atan2, which is enough because p is never negative;
            // longitude uses atan2 so it spans the full -180..180.
            var lat = Math.Atan((z + (ePrimeSquared * zo)) / p) * (180 / Math.PI);
            var lon = Math.Atan2(y, x) * (180 / Math.PI);
            
            return new double3(lat, lon, au);
        }

        public static LatLonAlt EcefToLatLonAlt(double X, double Y, double Z)
        {
            var result = EcefToGeodetic(X, Y, Z);
            // Indexes 0, 1, 2 of the double3 are latitude, longitude and height, in the order
            // EcefToGeodetic builds them.
            return new LatLonAlt(result[0], result[1], result[2]);
        }
        
        public static LatLonAlt EcefToLatLonAlt(double3 ecef)
        {
            var result = EcefToGeodetic(ecef.x, ecef.y, ecef.z);
            return new LatLonAlt(result[0], result[1], result[2]);
        }
        
        public static LatLonAlt EcefToLatLonAlt(Microsoft.Geospatial.VectorMath.Vector3D ecef)
        {
            var result = EcefToGeodetic(ecef.X, ecef.Y, ecef.Z);
            return new LatLonAlt(result[0], result[1], result[2]);
        }

        /// <summary>
        /// Returns [northing, easting], the reverse of LatLonToPseudoMercator's [x, y]; lat/360*PI
        /// equals half the latitude in radians, so the northing matches LatToPseudoY.
        /// </summary>
        public static double[] LatLonToSphereMercator(double lat, double lon)
        {
            // 111319.49079327357 equals RMajor * Deg2Rad, meters per degree of longitude on the
            // equatorial sphere; for example lon 1 gives about 111319.49 m.
            var result = new[] { 0.0, 111319.49079327357 * lon };
            result[0] = (Math.Log(Math.Tan((lat / 360.0) * Math.PI + (Math.PI / 4.0))) * RMajor);
            return result;
        }
        
        public static double[] LatLonToPseudoMercator(double lat, double lon)
        {
            return new[] { (111319.49079327357 * lon), LatToPseudoY(lat) };
        }
        
        private static double LatToPseudoY(double lat)
        {
            // Latitude 0 gives log(tan(PI/4)) = 0; as latitude nears ±90 the tangent blows up or
            // reaches zero and the result diverges.
            return (Math.Log(Math.Tan((lat * Deg2Rad / 2.0) + (Math.PI / 4.0))) * RMajor);
        }

        public static double[] LlaToEcef(this LatLonAlt lla)
        {
            // Passes radians, which the three-argument LlaToEcef expects despite its lat/lon
            // parameter names.
            return LlaToEcef(lla.LatitudeInRadians, lla.LongitudeInRadians, lla.AltitudeInMeters);
        }
        
        public static NetworkEcefLocation LocationToEcef(this NetworkLocation location)
        {
            // Goes through the LatLonAlt conversion so the radians are taken from there;
            // EcefToNetworkLocation is the reverse and narrows altitude to float.
            var ecef = LlaToEcef((LatLonAlt)location);
            return new NetworkEcefLocation
            {
                X = ecef[0],
                Y = ecef[1],
                Z = ecef[2]
            };
        }
        
        public static NetworkLocation EcefToNetworkLocation(this NetworkEcefLocation ecef)
        {
            var loc = EcefToGeodetic(ecef.X, ecef.Y, ecef.Z);
            return new NetworkLocation
            {
                Latitude = loc[0],
                Longitude = loc[1],
                Altitude = (float)loc[2]
            };
        }

        /// <summary>
        /// lat and lon must be radians since they go straight into Math.Sin/Cos; n is the
        /// prime-vertical radius, so (0, 0, 0) gives (6378137, 0, 0).
        /// </summary>
        public static double[] LlaToEcef(double lat, double lon, double alt)
        {
            var ret = new double[3];
            var n = RMajor / Math.Sqrt(1 - (E2 * Math.Sin(lat) * Math.Sin(lat)));
            ret[0] = (n + alt) * Math.Cos(lat) * Math.Cos(lon);
            ret[1] = (n + alt) * Math.Cos(lat) * Math.Sin(lon);
            ret[2] = (n * 0.9933056200098622 + alt) * Math.Sin(lat);
            return ret;
        }
        
        /// <summary>
        /// Same formula as LlaToEcef(double, double, double) but returns a double3; despite the
        /// names, b is the equatorial radius and a is 1.0.
        /// </summary>
        public static double3 LatLonAltToEcefDouble3(in LatLonAlt lla){
            var b = (RMajor);
            var a = (1.0);
            var e_sq = (E2);
            double n = b / Math.Sqrt(a - e_sq * Math.Sin(lla.LatitudeInRadians) * Math.Sin(lla.LatitudeInRadians));
            var ret = new double3();
            ret.x = (n + lla.AltitudeInMeters) * Math.Cos(lla.LatitudeInRadians) * Math.Cos(lla.LongitudeInRadians);
            ret.y = (n + lla.AltitudeInMeters) * Math.Cos(lla.LatitudeInRadians) * Math.Sin(lla.LongitudeInRadians);
            ret.z = (n * 0.9933056200098622 + lla.AltitudeInMeters) * Math.Sin(lla.LatitudeInRadians);
            return ret;
        }

        public static NetworkLocation GetMidPointBetweenLocations(NetworkLocation loc1, NetworkLocation loc2)
        {
            // Averaging degrees across the dateline fails, for example 179 and -179 would average
            // to 0; the ECEF chord midpoint instead lands near ±180.
            if(Math.Abs(loc1.Longitude - loc2.Longitude) > 180.0)
            {
                //use ecef for dateline crossing midpoints
                var originEcef = LlaToEcef((LatLonAlt)loc1);
                var otherEcef = LlaToEcef((LatLonAlt)loc2);
                var midEcef = new double[] { (originEcef[0] + otherEcef[0])/2.0, (originEcef[1] + otherEcef[1])/2.0, (originEcef[2] + otherEcef[2])/2.0 };
                // The chord midpoint lies below the surface, so the altitude here comes from that
                // point's ellipsoidal height rather than from averaging the two input altitudes.
                var midLocation = EcefToGeodetic(midEcef[0], midEcef[1], midEcef[2]);
                return new NetworkLocation
                {
                    Latitude = midLocation[0],
                    Longitude = midLocation[1],
                    Altitude = (float)midLocation[2]
                };  
            }
            return new NetworkLocation
            {
                Altitude = (loc1.Altitude + loc2.Altitude) / 2.0f,
                Latitude = (loc1.Latitude + loc2.Latitude) / 2.0,
                Longitude = (loc1.Longitude + loc2.Longitude) / 2.0
            };  
        }

        public static double GetForwardAzimuthAsRadianFromLocations(NetworkLocation loc1, NetworkLocation loc2)
        {
            return GetForwardAzimuthAsRadianFromLocations(loc1.Longitude, loc1.Latitude, loc2.Longitude, loc2.Latitude);
        }

        public static double GetForwardAzimuthAsRadianFromLocations(Location loc1, Location loc2)
        {
            return GetForwardAzimuthAsRadianFromLocations(loc1.Longitude, loc1.Latitude, loc2.Longitude, loc2.Latitude);
        }

        public static double GetForwardAzimuthAsRadianFromLocations(LatLon loc1, LatLon loc2)
        {
            return GetForwardAzimuthAsRadianFromLocations(loc1.LongitudeInDegrees, loc1.LatitudeInDegrees, loc2.LongitudeInDegrees, loc2.LatitudeInDegrees);
        }
        
        /// <summary>
        /// Spherical initial-bearing formula; returns radians clockwise from north in (-PI, PI].
        /// Along the equator heading east, deltaY is 0 and deltaX positive, giving PI/2, and due
        /// north gives 0. Longitude comes before latitude in the arguments.
        /// </summary>
        public static double GetForwardAzimuthAsRadianFromLocations(double longitude, double latitude, double otherLongitude, double otherLatitude)
        {
            var lat1 = latitude * Deg2Rad;
            var lat2 = otherLatitude * Deg2Rad;
            var dLon = (otherLongitude - longitude) * Deg2Rad;

            var deltaX = math.sin(dLon) * math.cos(lat2);
            var deltaY = math.cos(lat1) * math.sin(lat2) - math.sin(lat1) * math.cos(lat2) * math.cos(dLon);
            var bearing = math.atan2(deltaX, deltaY);
            return bearing;
        }
        
        public static double GetDistanceBetweenLocations(LatLon loc1, LatLon loc2)
        {
            return GetDistanceBetweenLocations(loc1.LongitudeInDegrees, loc1.LatitudeInDegrees, loc2.LongitudeInDegrees, loc2.LatitudeInDegrees);
        }
        
        public static double GetDistanceBetweenLocations(double longitude, double latitude, double otherLongitude, double otherLatitude)
        {
            var lat1 = latitude * Deg2Rad;
            var lat2 = otherLatitude * Deg2Rad;

            var deltaLat = (otherLatitude - latitude) * Deg2Rad;
            var deltaLong = (otherLongitude - longitude) * Deg2Rad;

            // Haversine: a is the squared half-chord, and c the central angle in radians.
            var a = math.sin(deltaLat / 2.0) * math.sin(deltaLat / 2.0) + math.cos(lat1) * math.cos(lat2) * math.sin(deltaLong / 2.0) * math.sin(deltaLong / 2.0);
            var c = 2.0 * math.atan2(math.sqrt(a), math.sqrt(1 - a));

            // With this radius one degree of latitude (c = PI/180) gives about 111292 m.
            var meanEarthRadius = 6_376_500.0;
            
            return meanEarthRadius * c;
        }
        
        public static double GetDistanceBetweenLocations(Location loc1, Location loc2)
        {
            return GetDistanceBetweenLocations(loc1.Longitude, loc1.Latitude, loc2.Longitude, loc2.Latitude);
        }
        
        public static double GetDistanceBetweenLocations(NetworkLocation loc1, NetworkLocation loc2)
        {
            return GetDistanceBetweenLocations(loc1.Longitude, loc1.Latitude, loc2.Longitude, loc2.Latitude);
        }
        
        public static double[] GetDistanceBetweenLocationsAsVector(NetworkLocation loc1, NetworkLocation loc2)
        {
            var distance = GetDistanceBetweenLocations(loc1, loc2);
            var bearing = GetForwardAzimuthAsRadianFromLocations(loc1, loc2);
            // The cosine/sine pair is already unit length, so normalize leaves it unchanged; x
            // ends up as the north component and y as east because bearing is measured from north.
            var distanceVector = math.normalize(new double3(Math.Cos(bearing), Math.Sin(bearing), 0)) * distance;
            // Returns [east, north, up], with the altitude difference taken as loc2 minus loc1;
            // due east by 1000 m gives about [1000, 0, dz].
            return new[] { distanceVector.y, distanceVector.x, (loc2.Altitude - loc1.Altitude) };
        }
        
        public static double[] GetDistanceBetweenLocationsAsVector(LatLonAlt loc1, LatLonAlt loc2)
        {
            var distance = GetDistanceBetweenLocations(loc1.LatLon, loc2.LatLon);
            var bearing = GetForwardAzimuthAsRadianFromLocations(loc1.LatLon, loc2.LatLon);
            var distanceVector = math.normalize(new double3(Math.Cos(bearing), Math.Sin(bearing), 0)) * distance;
            return new[] { distanceVector.y, distanceVector.x, (loc2.AltitudeInMeters - loc1.AltitudeInMeters) };
        }

        public static double[] GetDistanceBetweenLocationsAsVector(Location loc1, Location loc2)
        {
            var distance = GetDistanceBetweenLocations(loc1, loc2);
            var bearing = GetForwardAzimuthAsRadianFromLocations(loc1, loc2);
            var distanceVector = math.normalize(new double3(Math.Cos(bearing), Math.Sin(bearing), 0)) * distance;
            return new[] { distanceVector.y, distanceVector.x, (loc2.Altitude - loc1.Altitude) };
        }
        
        /// <summary>
        /// Lays the offset out on Unity-style axes: x east, y altitude difference, z north, each
        /// divided by scaleFactor, so a scaleFactor of 0 produces infinities.
        /// </summary>
        public static float3 GetDistanceBetweenLocationsAsVector3(NetworkLocation origin, NetworkLocation endpoint, double scaleFactor = 1.0)
        {
            var distance = GetDistanceBetweenLocations(origin, endpoint);
            var bearing = GetForwardAzimuthAsRadianFromLocations(origin, endpoint);
            var distanceVector = math.normalize(new double3(Math.Cos(bearing), Math.Sin(bearing), 0)) * distance;
            return new float3()
            {
                x = (float)(distanceVector.y/scaleFactor),
                y = (float)((endpoint.Altitude - origin.Altitude) / scaleFactor),
                z = (float)(distanceVector.x/scaleFactor),
            };
        }
        

        /// <summary>
        /// Reverses GetDistanceBetweenLocationsAsVector3: x is east and z north, and atan2(x, z)
        /// gives the bearing clockwise from north. For example, (3, _, 4) at scale 1 gives distance
        /// 5 and bearing about 36.87 degrees. The forward direction uses the spherical haversine
        /// and this one the ellipsoidal Direct solution, so a round trip agrees only approximately.
        /// </summary>
        public static NetworkLocation GetLocationFromOriginAndBearing(NetworkLocation origin, float3 localPosition, double scaleFactor = 1.0)
        { 
            var localPositionAsVector2 = new float2(localPosition.x, localPosition.z);
            var distance = math.distance(float2.zero, localPositionAsVector2) * scaleFactor;
            var azimuth = math.atan2(localPositionAsVector2.x, localPositionAsVector2.y);

            // GeographicLib's Direct takes degrees and meters on the WGS84 ellipsoid and returns
            // the destination latitude and longitude.
            Geodesic.WGS84.Direct(origin.Latitude, origin.Longitude, azimuth * Rad2Deg, distance, out var lat2, out var lon2);

            return new NetworkLocation
            {
                Latitude = lat2,
                Longitude = lon2,
                Altitude = origin.Altitude + (float)(localPosition.y * scaleFactor)
            };
        }

        /// <summary>
        /// azimuthDegrees is clockwise from north and distance is in meters; the origin's altitude
        /// is copied unchanged.
        /// </summary>
        public static NetworkLocation GetLocationFromOriginAndBearing(NetworkLocation origin, double azimuthDegrees, double distance)
        {
            Geodesic.WGS84.Direct(origin.Latitude, origin.Longitude, azimuthDegrees, distance, out var lat2, out var lon2);

            return new NetworkLocation
            {
                Latitude = lat2,
                Longitude = lon2,
                Altitude = origin.Altitude
            };
        }
        
        
        /// <summary>
        /// Combines ground distance and height difference with Pythagoras, treating the ground as
        /// flat; 300 m apart with a 400 m height gap gives 500 m.
        /// </summary>
        private static double GetDistanceBetweenLocationsWithAltitude(double longitude, double latitude, double altitude, double otherLongitude, double otherLatitude, double otherAltitude)
        {
            var distance = GetDistanceBetweenLocations(longitude, latitude, otherLongitude, otherLatitude);

            var heightDifferenceSquared = Math.Pow(altitude - otherAltitude, 2);
            var distanceSquared = Math.Pow(distance, 2);
            var realDistanceBetweenLocations = Math.Sqrt(heightDifferenceSquared + distanceSquared);

            return realDistanceBetweenLocations;
        }
        
        public static double GetDistanceBetweenLocationsWithAltitude(Location loc1, Location loc2)
        {
            return  GetDistanceBetweenLocationsWithAltitude(loc1.Longitude, loc1.Latitude, loc1.Altitude, loc2.Longitude, loc2.Latitude, loc2.Altitude);
        }
        
        public static double GetDistanceBetweenLocationsWithAltitude(LatLonAlt loc1, LatLonAlt loc2)
        {
            return  GetDistanceBetweenLocationsWithAltitude(loc1.LongitudeInDegrees, loc1.LatitudeInDegrees, loc1.AltitudeInMeters, loc2.LongitudeInDegrees, loc2.LatitudeInDegrees, loc2.AltitudeInMeters);
        }
        
        public static double[] GetMapDistanceBetweenLocationsAsHorizontalAndVertical(Location loc1, Location loc2)
        {
            // The sign is loc1 minus loc2, so this is positive when loc1 is higher, which is the
            // opposite of the vector helpers above.
            var heightDistance = loc1.Altitude - loc2.Altitude;
            var horDistance = GetDistanceBetweenLocations(loc1, loc2);
            return new [] { horDistance, heightDistance };
        }
        
        public static Quaternion MapillaryRotationToUnityRotation(Quaternion mapillaryRotation)
        {
            // eulerAngles are in degrees, and the rotation is rebuilt with the axes reordered and
            // two of them negated.
            var r = mapillaryRotation.eulerAngles;
            return Quaternion.Euler(new Vector3(-r.x, r.z, -r.y));
        }

        public static Quaternion GeodedicToLocalTopocentric(double[] radAngles)
        {
            // Anything but exactly three elements, including null, is logged and answered with the
            // identity rotation.
            if(radAngles != null && radAngles.Length == 3)
                return GeodedicToLocalTopocentric(radAngles[0], radAngles[1], radAngles[2]);
            Logger.ZLogError($"Invalid input to Geodedic calculation!");
            return Quaternion.identity;
        }
        
        /// <summary>
        /// Treats (x, y, z) as an ECEF position and builds an east/north/up frame there. Scaling by
        /// 1/radius² per axis gives the ellipsoid's surface normal (up), east is (-y, x, 0)
        /// normalized, and north is up crossed with east. On the polar axis east is a zero vector,
        /// so Normalize yields NaN.
        /// </summary>
        public static Quaternion GeodedicToLocalTopocentric(double x, double y, double z)
        {
            double[] input = new double[]{x,y,z};
            var radii = new Vector3((float)RMajor, (float)RMajor, (float)RMinor);
            double[] radiiScaling = new double[]{ 1.0/(radii.x*radii.x), 1.0/(radii.y*radii.y), 1.0/(radii.z*radii.z)};
            double[] normalized = Normalize(new double[] { input[0] * radiiScaling[0], input[1] * radiiScaling[1], input[2] * radiiScaling[2] });
            double[] normEast = Normalize(new double[] { -1 * input[1], input[0], 0.0 });
            var normalizedVector3 = new Vector3((float)normalized[0], (float)normalized[1], (float)normalized[2]);
            var normEastVector3 = new Vector3((float)normEast[0], (float)normEast[1], (float)normEast[2]);
            var normNorth = Vector3.Cross(normalizedVector3, normEastVector3);

            // Unity's Matrix4x4 constructor takes columns, so this maps local east/north/up
            // coordinates to ECEF; the translation is stored as float, but only the rotation is
            // used at the end.
            Matrix4x4 output = new Matrix4x4(
                new Vector4((float)normEast[0], (float)normEast[1], (float)normEast[2], 0),
                new Vector4(normNorth.x, normNorth.y, normNorth.z, 0),
                new Vector4((float)normalized[0], (float)normalized[1], (float)normalized[2], 0),
                new Vector4((float)input[0], (float)input[1], (float)input[2], 1)
                );

            // Multiplied on the right, this turns a local vector (x, y, z) into (x, z, -y) before
            // the east/north/up frame is applied.
            Matrix4x4 scale = new Matrix4x4(
                    new Vector4(1, 0, 0, 0),
                    new Vector4(0, 0, -1, 0),
                    new Vector4(0, 1, 0, 0),
                    new Vector4(0, 0, 0, 1)
                );

            var finalOutput = output * scale;
            // Inverting gives the ECEF-to-local transform, and .rotation extracts only its
            // rotation part.
            var invertedOutput = finalOutput.inverse;
            return invertedOutput.rotation;
        }

        /// <summary>
        /// Divides by the magnitude without a zero check, so a zero vector gives NaN components.
        /// </summary>
        public static double[] Normalize(double[] vector)
        {
            double mag = Magnitude(vector);
            return new double[] { vector[0] / mag, vector[1] / mag, vector[2] / mag };
        }

        public static double Magnitude(double[] vector)
        {
            // Reads only the first three elements; a shorter array throws
            // IndexOutOfRangeException.
            return Math.Sqrt(vector[0] * vector[0] + vector[1] * vector[1] + vector[2] * vector[2]);
        }

        public static bool IsDecimalCoordinates(string input)
        {
            // Regex.IsMatch throws ArgumentNullException on a null input, and the same holds for
            // the two checks below.
            return DecimalRegex.IsMatch(input);
        }
        
        public static bool IsUtmCoordinates(string input)
        {
            return UtmRegex.IsMatch(input);
        }
        
        public static bool IsFourDigitUtmCoordinates(string input)
        {
            return FourDigitRegex.IsMatch(input);
        }

        /// <summary>
        /// zone is the zone number and band as text, such as "33T". Out-of-bounds UTM values give
        /// null; otherwise the Coordinate is built with no extra conversions loaded.
        /// </summary>
        public static Coordinate ParseUtmCoordinates(string zone, double easting, double northing)
        {
            var coord = new UniversalTransverseMercator(zone, easting, northing);
            return coord.Out_Of_Bounds ? null : UniversalTransverseMercator.ConvertUTMtoLatLong(coord, MinimalCoordinateLoader);
        }
        
        public static string DatumNetworkLocationToString(NetworkLocation location)
        {
            var coord = new Coordinate(location.Latitude, location.Longitude, ParseCoordinateLoader);
            // Any CurrentDatum other than these four throws, and the same set is accepted by
            // DatumStringToNetworkLocation.
            string output = CurrentDatum switch
            {
                Coordinate_Datum.WGS84 => coord.ToString(CoordinateFormat),
                Coordinate_Datum.UTM => coord.UTM.ToString(),
                Coordinate_Datum.ECEF => coord.ECEF.ToString(),
                Coordinate_Datum.MercatorSPC => coord.WebMercator.ToString(),
                _ => throw new ArgumentOutOfRangeException()
            };
            // Appends the altitude with one decimal in the current culture, such as " 12.3" for
            // 12.34; the parser reads it back as the last space-separated token.
            output += $" {location.Altitude:F1}";
            return output;
        }
        
        public static NetworkLocation? DatumStringToNetworkLocation(string datumString)
        {
            // Splits on single spaces, so repeated spaces create empty tokens that are passed on
            // to the coordinate parser.
            var splits = datumString.Split(' ');
            // The last token is always taken as altitude; a string without an altitude loses its
            // final coordinate token here, and if that token does not parse as a float, Altitude
            // stays at its default.
            var altString = splits[^1];
            string coordString = "";
            for (int i = 0; i < splits.Length - 1; i++)
            {
                // Rebuilds the coordinate text with a trailing space, for example "33T 500000
                // 4649776 " from "33T 500000 4649776 12.5".
                coordString += splits[i] + " ";
            }
            var location = new NetworkLocation();
            if (float.TryParse(altString, out var result))
            {
                location.Altitude = result;
            }            
            var select = CurrentDatum switch
            {
                Coordinate_Datum.WGS84 => Allowed_Parse_Format.Decimal,
                Coordinate_Datum.UTM => Allowed_Parse_Format.UTM | Allowed_Parse_Format.MGRS,
                Coordinate_Datum.ECEF => Allowed_Parse_Format.ECEF,
                Coordinate_Datum.MercatorSPC => Allowed_Parse_Format.Web_Mercator,
                _ => throw new ArgumentOutOfRangeException()
            };
            // Only the parse format matching CurrentDatum is allowed, so a string written under
            // another datum fails and null is returned.
            if(Coordinate.TryParse(coordString, select, out var parsedCoordinate))
            {
                location.Latitude = parsedCoordinate.Latitude.ToDouble();
                location.Longitude = parsedCoordinate.Longitude.ToDouble();
            }
            else
            {
                return null;
            }
            return location;
        }

        public static uint GetDeterministicHash(string toHash)
        {
            // Each step computes current + 31*current + d, which is 32*current + d, starting from
            // 17; "A" (byte 65) gives 609. The sum is in int, so it wraps unless checked
            // arithmetic is on, and is then reinterpreted as uint.
            return (uint)Encoding.UTF8.GetBytes(toHash).AsValueEnumerable().Aggregate(17, (current, d) => current + (31 * current + d));
        }

        /// <summary>
        /// Eight random bytes become one Int64 in the platform's byte order, so the result can be
        /// negative, zero or repeated, and nothing checks it for uniqueness.
        /// </summary>
        public static long GetRandomLongGuid()
        {
            var buff = new byte[8];
            Random.NextBytes(buff);
            return BitConverter.ToInt64(buff, 0);
        }

    }
}
