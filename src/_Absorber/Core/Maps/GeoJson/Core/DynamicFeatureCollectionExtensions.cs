/*
 * Converts between the app's DynamicFeature model and NetTopologySuite GeoJSON features in both
 * directions, and measures line length and polygon area. Import passes each IFeature through id
 * extraction, geometry conversion, surface offset and property parsing, and drops features that
 * throw, use an unsupported geometry or repeat an id. Export rebuilds an NTS geometry from the
 * stored positions and fills an attributes table, leaving out values equal to the import defaults
 * so that reading them back restores the same values. The key constants below are the property
 * names both directions agree on.
 */
using System;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.MathUtils;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using UnityEngine;
using ZLinq;
using ZLogger;

namespace _Absorber.Core.Maps.GeoJson.Core {
    
    [AbsLog("DynamicFeatureCollectionExtensions")]
    public static class DynamicFeatureCollectionExtensions {
        /// <summary>
        /// GeoJSON property names written on export and read on import; both sides must use the
        /// same strings or a round trip loses the value.
        /// </summary>
        private const string NameKey = "name";
        private const string NameScaleKey = "name-scale";
        private const string StrokeWidthKey = "stroke-width";
        private const string StrokeStyleKey = "stroke-style";
        private const string Color1Key = "color1";
        private const string Color2Key = "color2";
        private const string Color3Key = "color3";
        private const string Color4Key = "color4";
        private const string Color5Key = "color5";
        private const string Color6Key = "color6";
        private const string Color7Key = "color7";
        private const string Color8Key = "color8";
        private const string AssetUuidKey = "asset-uuid";
        private const string DescriptionKey = "description";
        
        /// <summary>
        /// Placemark-style keys are only read, as a colour fallback when no valid color1 exists;
        /// export never writes them and writes colorN keys instead.
        /// </summary>
        private const string PlacemarkStrokeColor = "stroke";
        private const string PlacemarkStrokeAlpha = "stroke-opacity";
        private const string PlacemarkFillColor = "fill";
        private const string PlacemarkFillAlpha = "fill-opacity";
        
        /// <summary>
        /// Written only when nonzero; a missing key reads back as 0.
        /// </summary>
        private const string SurfaceOffsetKey = "surface-offset";
        
        // Apply over sampling in the appropriate places so we don't miss features when we track them
        private const double SimplifierEpsilon = 0.00001;
        private const int MaxFeatureSize = 75;
        private const int MaxSimplifierIterations = 1;
        private const double SimplifierDecimationFactor = 2;
        
        /// <summary>
        /// Lazy with the default mode creates the shared generator once, on first use by
        /// GetRandomColor_ThreadSafe.
        /// </summary>
        private static readonly System.Lazy<System.Random> Random = new (() => new System.Random());
        
        public static async UniTask<string> ToGeoJsonString(
            this System.Collections.Generic.IEnumerable<DynamicFeature> collection,
            System.Threading.CancellationToken token) {
            // A null result from SerializeAsync becomes an empty string, so callers never receive
            // null.
            return await ToTopographicFeatureCollection(collection).SerializeAsync(token) ?? "";
        }
        
        public static FeatureCollection ToTopographicFeatureCollection(
            this System.Collections.Generic.IEnumerable<DynamicFeature> collection) {
            var fc = new FeatureCollection();
            
            foreach (var feature in collection) {
                // Each feature maps to exactly one NTS feature; no feature is skipped on export.
                fc.Add(feature.ToTopographicFeature());
            }
            
            return fc;
        }

        /// <summary>
        /// Features that fail conversion come back null and are skipped; on a duplicate id the
        /// first feature kept wins and later ones are only logged.
        /// </summary>
        public static DynamicFeatureCollection ToDynamicFeatureCollection(this FeatureCollection collection) {
            var newCollection = new DynamicFeatureCollection();
            foreach (var feature in collection) {
                var newFeature = feature.ToDynamicFeature();
                if (newFeature != null) {
                    // Ids from hashed strings can collide, so this check can also reject two
                    // features with different textual ids.
                    if (newCollection.ContainsKey(newFeature.Id)) {
                        Logger.ZLogError($"Found duplicate feature ({newFeature.Properties.NameProperty.Name} had duplicate id {newFeature.Id}). Check that the geojson's ID properties are unique!");
                    } else {
                        newCollection.Add(newFeature);
                    }
                }
            }

            return newCollection;
        }

        /// <summary>
        /// Any exception during conversion is logged and turned into null, so one malformed feature
        /// cannot abort the whole collection.
        /// </summary>
        private static DynamicFeature ToDynamicFeature(this IFeature feature) {
            try {
                // The id is resolved before the geometry, but the feature is still discarded if
                // the geometry turns out unsupported.
                long id = feature.GetDynamicFeatureId();
                var newFeature = new NativeFeature(id);

                var geometry = feature.Geometry.ToDynamicGeometry();
                if (geometry == null) {
                    return null;
                }
                newFeature.FeatureGeometry = geometry.Value;
                
                // Applied after FeatureGeometry is assigned; on export the offset is read back
                // from the geometry's SurfaceOffset.
                newFeature.SetSurfaceOffset(feature.Attributes.GetSurfaceOffsetFromTable());
                
                // The geometry type is passed in so an unnamed feature is named after it, e.g. a
                // line with no name becomes "Line".
                newFeature.FeatureProperties = feature.Attributes.GetDynamicFeatureProperties(geometry.Value.GeometryType);
                
                return new DynamicFeature(newFeature);
            } catch (Exception e) {
                Debug.LogError(e);
                return null;
            }
        }

        /// <summary>
        /// Resolves the "id" attribute: numeric strings parse directly, other strings are hashed,
        /// int and long are used as-is, and a missing, null or other-typed value gets the Guid of a
        /// new DynamicFeatureId.
        /// </summary>
        private static long GetDynamicFeatureId(this IFeature feature) {
            long id;
            if (feature.Attributes.TryGetValue("id", out object idObj) && idObj != null) {
                switch (idObj) {
                    case string idString:
                        if (!long.TryParse(idString, out id)) {
                            unchecked {
                                // Example: "road-7" fails long.TryParse, so its hash is XORed with
                                // 17; unchecked keeps any overflow from throwing.
                                id = 17 ^ idString.GetHashCode();
                            }
                        }

                        break;
                    case int idInt:
                        id = idInt;
                        break;
                    case long idLong:
                        id = idLong;
                        break;
                    default:
                        // Types such as double land here, so a fractional or floating id is
                        // replaced rather than truncated.
                        return new DynamicFeatureId().Guid;
                }
            }
            else {
                return new DynamicFeatureId().Guid;
            }

            return id;
        }
        
        private static DynamicFeatureProperties GetDynamicFeatureProperties(
            this IAttributesTable table, DynamicFeatureGeometryType type = DynamicFeatureGeometryType.Point) {
            var nameProp = table.ToDynamicFeatureNameProperty(type.ToString());
            var colorProp = table.ToDynamicFeatureColorProperty();
            var strokeProp = table.ToDynamicFeatureStrokeProperty();
            var assetProp = table.ToDynamicFeatureAssetReference();
            var descProp = table.ToDynamicFeatureDescriptionProperty();
            return new DynamicFeatureProperties() {
                NameProperty = nameProp,
                ColorProperty = colorProp,
                StrokeProperty = strokeProp,
                AssetProperty = assetProp,
                DescriptionProperty = descProp
            };
        }
        
        /// <summary>
        /// Missing, null, empty or whitespace-only names all fall back to defaultValue; scale
        /// defaults to 1.
        /// </summary>
        private static DynamicFeatureNameProperty ToDynamicFeatureNameProperty(
            this IAttributesTable table, string defaultValue = "Layer") {
            string name = string.Empty;
            if (table.TryGetValue(NameKey, out string strName) && strName != null) {
                name = strName;
            }

            if (string.IsNullOrWhiteSpace(name)) {
                name = defaultValue;
            }

            float scale = 1f;
            if (table.TryGetValue(NameScaleKey, out float nameScale)) {
                scale = nameScale;
            }

            return new DynamicFeatureNameProperty(name, scale);
        }
        
        private static DynamicFeatureColorProperty ToDynamicFeatureColorProperty(this IAttributesTable table) {
            // Colour source order: a parseable color1 first, then the placemark stroke/fill keys,
            // then a random colour; an unparseable color1 falls straight to the fallbacks even if
            // color2 to color8 are valid.
            if (!table.TryGetValue(Color1Key, out string colorName) || colorName == null 
                                                                    || !ColorUtility.TryParseHtmlString(colorName, out var col1)) {
                // If we didn't have custom colors, we'll check for placemark colors
                if (!TryGetPlacemarkColors(table, out var placemarkColorProp)) {
                    return GetRandomColorProperty();
                }

                return placemarkColorProp;
            }

            // color2 to color8 are appended only when present and parseable, so gaps close up:
            // color1, color2 and color4 give a three-element array with color4 third.
            var colors = new System.Collections.Generic.List<Color> { col1 };
            
            if (table.TryGetValue(Color2Key, out colorName) && colorName != null 
                                                            && ColorUtility.TryParseHtmlString(colorName, out var col2)) {
                colors.Add(col2);
            }
            
            if (table.TryGetValue(Color3Key, out colorName) && colorName != null 
                                                            && ColorUtility.TryParseHtmlString(colorName, out var col3)) {
                colors.Add(col3);
            }
            
            if (table.TryGetValue(Color4Key, out colorName) && colorName != null 
                                                            && ColorUtility.TryParseHtmlString(colorName, out var col4)) {
                colors.Add(col4);
            }
            
            if (table.TryGetValue(Color5Key, out colorName) && colorName != null 
                                                            && ColorUtility.TryParseHtmlString(colorName, out var col5)) {
                colors.Add(col5);
            }
            
            if (table.TryGetValue(Color6Key, out colorName) && colorName != null 
                                                            && ColorUtility.TryParseHtmlString(colorName, out var col6)) {
                colors.Add(col6);
            }
            
            if (table.TryGetValue(Color7Key, out colorName) && colorName != null 
                                                            && ColorUtility.TryParseHtmlString(colorName, out var col7)) {
                colors.Add(col7);
            }
            
            if (table.TryGetValue(Color8Key, out colorName) && colorName != null 
                                                            && ColorUtility.TryParseHtmlString(colorName, out var col8)) {
                colors.Add(col8);
            }

            return new DynamicFeatureColorProperty(colors.ToArray());
        }

        /// <summary>
        /// Stroke goes in before fill, so stroke is first when both exist, and fill is first when
        /// stroke is missing or invalid.
        /// </summary>
        private static bool TryGetPlacemarkColors(IAttributesTable table, out DynamicFeatureColorProperty property) {
            var colors = new System.Collections.Generic.List<Color>();
            if (table.TryGetValue(PlacemarkStrokeColor, out string strokeColor) &&
                strokeColor != null && ColorUtility.TryParseHtmlString(strokeColor, out var col)) {
                if (table.TryGetValue(PlacemarkStrokeAlpha, out double strokeAlpha)) {
                    // An opacity overrides the alpha parsed from the colour string, so "#FF000080"
                    // with stroke-opacity 1 ends fully opaque.
                    col.a = (float)strokeAlpha;
                }

                colors.Add(col);
            }
            
            if (table.TryGetValue(PlacemarkFillColor, out string fillColor) &&
                fillColor != null && ColorUtility.TryParseHtmlString(fillColor, out col)) {
                if (table.TryGetValue(PlacemarkFillAlpha, out double fillAlpha)) {
                    col.a = (float)fillAlpha;
                }

                colors.Add(col);
            }

            // The out value is always assigned, even when empty; the bool tells the caller whether
            // to use it.
            property = new DynamicFeatureColorProperty(colors.ToArray());
            return colors.Count > 0;
        }

        private static DynamicFeatureColorProperty GetRandomColorProperty() {
            var col = GetRandomColor_ThreadSafe();
            // Alpha is forced to 0.75 here, replacing the 1 set by GetRandomColor_ThreadSafe, and
            // the same colour fills both slots.
            col.a = 0.75f;
            return new DynamicFeatureColorProperty(new [] { col, col});
        }

        private static Color GetRandomColor_ThreadSafe() {
            // Lerp from 0 to 1 returns t clamped to [0,1], so hue, saturation and value are each
            // the raw NextDouble sample.
            var col = Color.HSVToRGB(
                Mathf.Lerp(0, 1, (float)Random.Value.NextDouble()), 
                Mathf.Lerp(0, 1, (float)Random.Value.NextDouble()),
                Mathf.Lerp(0, 1, (float)Random.Value.NextDouble()), true);
            col.a = 1f;
            return col;
        }

        private static DynamicFeatureStrokeProperty ToDynamicFeatureStrokeProperty(this IAttributesTable table) {
            // Width defaults to 1, matching the export side, which omits widths approximately
            // equal to 1.
            float width = 1;
            if (table.TryGetValue(StrokeWidthKey, out float strokeWidth)) {
                width = strokeWidth;
            }

            // Stroke style is never read from the table; imported features always get Solid,
            // even though export writes the style key.
            return new DynamicFeatureStrokeProperty(width, DynamicFillStyle.Solid);
        }

        private static DynamicFeatureAssetReference ToDynamicFeatureAssetReference(this IAttributesTable table) {
            // Only a value readable as ushort yields a reference; otherwise the default struct is
            // returned.
            if (table.TryGetValue(AssetUuidKey, out ushort assetUuidString)) {
                return new DynamicFeatureAssetReference(assetUuidString);
            }
            return default;
        }

        private static DynamicFeatureDescriptionProperty ToDynamicFeatureDescriptionProperty(this IAttributesTable table) {
            // A present key with a null value still constructs a description from null.
            if (table.TryGetValue(DescriptionKey, out string desc)) {
                return new DynamicFeatureDescriptionProperty(desc);
            }
            return default;
        }
        
        /// <summary>
        /// Returns null for geometry kinds that are not handled so the caller drops the feature;
        /// unknown enum values throw and are caught in ToDynamicFeature.
        /// </summary>
        private static DynamicFeatureGeometry? ToDynamicGeometry(this Geometry geometry) {
            DynamicFeatureGeometryType type;
            switch (geometry.OgcGeometryType) {
                case OgcGeometryType.Point:
                    type = DynamicFeatureGeometryType.Point;
                    break;
                case OgcGeometryType.LineString:
                    type = DynamicFeatureGeometryType.Line;
                    // SimplifyGeometry returns its input unchanged, so lines and polygons keep
                    // every vertex.
                    geometry = geometry.SimplifyGeometry();
                    break;
                case OgcGeometryType.Polygon:
                    type = DynamicFeatureGeometryType.Polygon;
                    geometry = geometry.SimplifyGeometry();
                    break;
                case OgcGeometryType.MultiPoint:
                case OgcGeometryType.MultiLineString:
                case OgcGeometryType.MultiPolygon:
                    // Only the first child is kept; e.g. a MultiPolygon of three islands imports
                    // as the first island alone, and the recursion assigns that child's own type.
                    return ToDynamicGeometry(geometry.GetGeometryN(0));
                case OgcGeometryType.GeometryCollection:
                case OgcGeometryType.CircularString:
                case OgcGeometryType.CompoundCurve:
                case OgcGeometryType.CurvePolygon:
                case OgcGeometryType.MultiCurve:
                case OgcGeometryType.MultiSurface:
                case OgcGeometryType.Curve:
                case OgcGeometryType.Surface:
                case OgcGeometryType.PolyhedralSurface:
                case OgcGeometryType.TIN:
                    // NetTopologySuite has no robust way of retrieving a single child geometry, so for now ignore these!
                    return null;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            // Altitude is kept only if the first coordinate carries one and at least one
            // coordinate is nonzero; a line whose Z values are all 0 imports as 2D.
            bool includesAlts = geometry.Coordinate.HasAlt();
            // We also need to check that the features are actually containing non-zero values
            if (includesAlts) {
                includesAlts = geometry.Coordinates.Any(x => x.GetAlt() != 0f);
            }
            var newGeometry = new DynamicFeatureGeometry(includesAlts) { GeometryType = type };
            // For polygons only the exterior ring is stored, so holes are dropped; the ring keeps
            // its closing point, which export later relies on.
            foreach (var coordinate in geometry is Polygon polygon ? polygon.ExteriorRing.Coordinates : geometry.Coordinates) {
                // Null coordinates are skipped rather than failing the whole geometry.
                if (coordinate != null) {
                    newGeometry.Positions.Add(coordinate.CoordinateToNetLocation());
                }
            }

            return newGeometry;
        }
        
        private static Geometry SimplifyGeometry(this Geometry geo) {
            return geo;
        }
        
        private static Feature ToTopographicFeature(this DynamicFeature feature) {
            var gf = NetTopologySuite.NtsGeometryServices.Instance.CreateGeometryFactory();
            // Positions map to CoordinateZ in GeoJSON order: X is longitude, Y latitude, Z
            // altitude.
            var coordinates = new Coordinate[feature.Geometry.Positions.Length];
            for (int i = 0; i < feature.Geometry.Positions.Length; i++) {
                var position = feature.Geometry.Positions[i];
                coordinates[i] = new CoordinateZ(position.Longitude, position.Latitude, position.Altitude);
            }

            var csf = gf.CoordinateSequenceFactory.Create(coordinates);

            Geometry geometry;
            switch (feature.Geometry.GeometryType) {
                case DynamicFeatureGeometryType.Point:
                    geometry = gf.CreatePoint(csf);
                    break;
                case DynamicFeatureGeometryType.Line:
                    geometry = gf.CreateLineString(csf);
                    break;
                case DynamicFeatureGeometryType.Polygon:
                    // NTS treats this sequence as a linear ring, which must be closed with at
                    // least four points, so a stored polygon needs its first position repeated at
                    // the end.
                    geometry = gf.CreatePolygon(csf);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            var properties = feature.DynamicFeaturePropertiesToAttributeTable();
            // Runs after the properties are loaded, adding the offset key only when nonzero.
            properties.LoadSurfaceOffsetIntoTable(feature.Geometry);
            return new Feature(geometry, properties);
        }

        private static AttributesTable DynamicFeaturePropertiesToAttributeTable(this DynamicFeature feature)
        {
            var table = new AttributesTable();
            var properties = feature.Properties;
            
            // Writes the numeric Guid so that GetDynamicFeatureId can read it back as an int or
            // long id.
            table.Add("id", feature.Id.Guid);
            
            table.LoadNamePropertyIntoTable(properties.NameProperty);
            table.LoadStrokePropertyIntoTable(properties.StrokeProperty);
            table.LoadColorPropertyIntoTable(properties.ColorProperty);
            table.LoadAssetUuidPropertyIntoTable(properties.AssetProperty);
            table.LoadDescriptionPropertyIntoTable(properties.DescriptionProperty);
            return table;
        }

        private static void LoadNamePropertyIntoTable(
            this AttributesTable table, DynamicFeatureNameProperty nameProp) {
            // The name is always written when non-empty, including names that import filled in
            // from the geometry type.
            string name = nameProp.Name.ToString();
            if (!string.IsNullOrEmpty(name)) {
                table.Add(NameKey, name);
            }
            
            float scale = nameProp.Scale;
            // Approximately keeps tiny float drift from writing a scale of, e.g., 1.0000001 that
            // means the default.
            if (!Mathf.Approximately(scale, 1f)) {
                table.Add(NameScaleKey, scale);
            }
        }

        private static void LoadStrokePropertyIntoTable(this AttributesTable table, DynamicFeatureStrokeProperty strokeProp) {
            if (!Mathf.Approximately(strokeProp.StrokeWidth, 1f)) {
                table.Add(StrokeWidthKey, strokeProp.StrokeWidth);
            }
            
            if (strokeProp.StrokeStyle != DynamicFillStyle.Solid) {
                table.Add(StrokeStyleKey, strokeProp.StrokeStyle.ToString());
            }
        }

        private static void LoadColorPropertyIntoTable(this AttributesTable table, DynamicFeatureColorProperty colorProp) {
            if (colorProp.Color1Used) {
                // ToHtmlStringRGBA gives eight hex digits; with the leading "#"
                // ColorUtility.TryParseHtmlString reads it back, alpha included.
                var color1St = "#" + ColorUtility.ToHtmlStringRGBA(colorProp.Color1);
                table.Add(Color1Key, color1St);
            }
            
            if (colorProp.Color2Used) {
                var color2St = "#" + ColorUtility.ToHtmlStringRGBA(colorProp.Color2);
                table.Add(Color2Key, color2St);
            }
            
            if (colorProp.Color3Used) {
                var color3St = "#" + ColorUtility.ToHtmlStringRGBA(colorProp.Color3);
                table.Add(Color3Key, color3St);
            }
            
            if (colorProp.Color4Used) {
                var color4St = "#" + ColorUtility.ToHtmlStringRGBA(colorProp.Color4);
                table.Add(Color4Key, color4St);
            }
            
            if (colorProp.Color5Used) {
                var color5St = "#" + ColorUtility.ToHtmlStringRGBA(colorProp.Color5);
                table.Add(Color5Key, color5St);
            }
            
            if (colorProp.Color6Used) {
                var color6St = "#" + ColorUtility.ToHtmlStringRGBA(colorProp.Color6);
                table.Add(Color6Key, color6St);
            }
            
            if (colorProp.Color7Used) {
                var color7St = "#" + ColorUtility.ToHtmlStringRGBA(colorProp.Color7);
                table.Add(Color7Key, color7St);
            }
            
            if (colorProp.Color8Used) {
                var color8St = "#" + ColorUtility.ToHtmlStringRGBA(colorProp.Color8);
                table.Add(Color8Key, color8St);
            }
        }
        
        private static void LoadAssetUuidPropertyIntoTable(
            this AttributesTable table, DynamicFeatureAssetReference assetProp) {
            // Only written when the reference reports an asset, so a default reference leaves no
            // key.
            if (assetProp.HasAsset) {
                table.Add(AssetUuidKey, assetProp.AssetUuid);
            }
        }

        private static void LoadDescriptionPropertyIntoTable(
            this AttributesTable table, DynamicFeatureDescriptionProperty descProp) {
            if (descProp.HasDescription) {
                table.Add(DescriptionKey, descProp.Description.ToString());
            }
        }

        private static void LoadSurfaceOffsetIntoTable(this AttributesTable table, DynamicFeatureGeometry geometry) {
            // Zero is the import default, so omitting it keeps round-tripped tables minimal.
            if (geometry.SurfaceOffset != 0f) {
                table.Add(SurfaceOffsetKey, geometry.SurfaceOffset);
            }
        }

        private static float GetSurfaceOffsetFromTable(this IAttributesTable table) {
            try {
                // A present but unreadable value is logged and treated as 0 rather than failing
                // the feature.
                if (table.TryGetValue(SurfaceOffsetKey, out float offset)) return offset;
            } catch (Exception e) {
                Logger.ZLogError($"Error parsing surface offset!\n {e}");
            }

            return 0;
        }
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod() {
            // If the type has already initialized, this is a domain reloading scene
            if (_loggerLazy.IsValueCreated) {
                // Replacing the Lazy makes the next Logger access call ZLog.GetLogger again
                // instead of reusing the instance created before.
                _loggerLazy = new (() => ZLog.GetLogger(nameof(DynamicFeatureCollectionExtensions)));
            }
        }
        
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new (() => ZLog.GetLogger(nameof(DynamicFeatureCollectionExtensions)));
        
        /// <summary>
        /// Every log call in this class goes through here, so the logger is created on first use.
        /// </summary>
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        
        /// <summary>
        /// Sums consecutive segment distances and divides by 1000, treating the helper's result as
        /// metres; zero or one position gives 0. For a stored polygon the closing point makes the
        /// last segment return to the start.
        /// </summary>
        public static float CalculateGeometryLength(this DynamicFeature feature) {
            var positions = feature.Geometry.Positions;

            double distKm = 0;
            
            for (int i = 0; i < positions.Length - 1; i++) {
                var curPoint = positions[i];
                var nextPoint = positions[i + 1];
                
                distKm += ConversionHelper.GetDistanceBetweenLocations(curPoint, nextPoint); 
            }

            distKm /= 1000;
            
            return (float)distKm;
        }

        public static float CalculateGeometryArea(this DynamicFeature feature) {
            var positions = feature.Geometry.Positions;

            // Returns -1 as a marker for anything that is not a polygon with at least three
            // positions, so callers must check for a negative result.
            if (positions.Length <= 2 || feature.Geometry.GeometryType != DynamicFeatureGeometryType.Polygon) {
                return -1;
            }
            
            // Vectors are taken relative to the first vertex to get local planar coordinates
            // before the shoelace formula.
            var center = positions[0];

            double area = 0.0;
            
            // The last position is skipped as the closing duplicate of the first, so n counts
            // distinct vertices.
            int n = positions.Length - 1;

            // define P0, P1, and P2 for the math equation (P2 used as both P2 and Pn -1, workaround to indexing out of range!)
            int p2Idx = n - 1;
            // Example: a 1 km square A, B, C, D, A has n = 4; with A at the origin the A and D
            // terms are 0 and B-C and C-D give 1e6 each, so 2e6 m² becomes 2, and half its
            // absolute value is 1 km².
            for (int i = 0; i < n; ++i) {
                // Creates a vector based on the center
                var p1 = ConversionHelper.GetDistanceBetweenLocationsAsVector(center, positions[i]);
                // p2 starts at the last distinct vertex and then trails p1 by one, pairing each
                // vertex with its predecessor, including the wrap from first to last.
                var p2 = ConversionHelper.GetDistanceBetweenLocationsAsVector(center, positions[p2Idx]);
                
                // Cross product of the two vectors; its sign depends on winding order, which the
                // final Math.Abs removes.
                area += p1[1] * p2[0] - p2[1] * p1[0];
                
                p2Idx = i;
            }

            // convert from Sq M to Sq KM
            area /= 1000000;
            
            // Divide by two because we used the extra position in the math operation above!
            return (float)(Math.Abs(area) / 2);
        }
    }
}
