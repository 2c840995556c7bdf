/*
 * Converts between Unity world positions, the map's local space, Mercator coordinates and
 * latitude/longitude/altitude for one map, in a form Burst jobs can use. World points pass through
 * mapWorldToLocal into local space, where x and z are Mercator offsets from mapCenter scaled by
 * 2^zoomLevel and y is scaled altitude. The reverse path undoes each step, and mapLocalToWorld
 * returns to world space. All fields are read-only, and round trips agree only if the two matrices
 * are inverses.
 */
using Microsoft.Geospatial;
using _Absorber.Core.Utility.MathUtils;
using Unity.Collections;
using Unity.Mathematics;

namespace _Absorber.Core.Maps.Jobs {
    [GenerateTestsForBurstCompatibility]
    public struct MapJobStruct {
        [ReadOnly] public float4x4 mapLocalToWorld;

        [ReadOnly] public float4x4 mapWorldToLocal;

        /// <summary>
        /// The center of the map in MercatorCoordinates.
        /// </summary>
        [ReadOnly] public MercatorCoordinate mapCenter;

        [ReadOnly] public double zoomLevel;
        [ReadOnly] public double elevationScale;
        [ReadOnly] public double elevationBaseline;
        [ReadOnly] public double localMapBaseHeight;
        [ReadOnly] public float unityToMapScaleRatio;
        [ReadOnly] public float2 mapSize;

        /// <summary>
        /// Dividing meters by this puts altitude into the same units as the Mercator x and z
        /// offsets.
        /// </summary>
        private const double EquatorialCircumferenceInWgs84Meters = 40075016.68557849;

        [GenerateTestsForBurstCompatibility]
        public bool IsInMapBounds(float3 worldSpace) {
            float4 localPos = math.mul(mapWorldToLocal, new float4(worldSpace, 1f));
            return IsInMapBoundsLocalSpace(localPos);
        }

        [GenerateTestsForBurstCompatibility]
        internal bool IsInMapBoundsLocalSpace(float4 localPos) {
            // Only horizontal x and z are tested and height is ignored; comparisons are strict, so
            // with mapSize 10 a point at x = 5 counts as outside.
            var testPos = new float2(localPos.x, localPos.z);
            var halfSize = mapSize / 2f;
            return math.all(testPos > -halfSize) && math.all(testPos < halfSize);
        }

        [GenerateTestsForBurstCompatibility]
        public double3 TransformWorldPointToEcef(float3 worldSpace) {
            LatLonAlt lla = TransformWorldPointToLatLonAlt(worldSpace);
            double3 ecef = ConversionHelper.LatLonAltToEcefDouble3(lla);

            return ecef;
        }

        [GenerateTestsForBurstCompatibility]
        public readonly float3 TransformLatLonAltToWorldPoint(LatLonAlt lla) {
            float4 mapLocalPoint = TransformLatLonAltToLocalPoint(lla);

            float3 worldPos = math.mul(mapLocalToWorld, mapLocalPoint).xyz;

            return worldPos;
        }

        [GenerateTestsForBurstCompatibility]
        internal readonly float4 TransformLatLonAltToLocalPoint(LatLonAlt lla) {
            var lookupCoord = lla.LatLon.ToMercatorCoordinate();
            MercatorCoordinate pointInLocalSpaceMeo = lookupCoord - mapCenter;

            // With zoomLevel 2 the factor is 4, so a Mercator offset of 0.125 from mapCenter lands
            // at local 0.5.
            double zoomFactor = math.pow(2.0, zoomLevel);
            MercatorCoordinate scaledMeo = zoomFactor * pointInLocalSpaceMeo;

            double altitude = lla.AltitudeInMeters - elevationBaseline;
            // The cosh term grows with distance from Y = 0, stretching heights in step with
            // Mercator's horizontal stretch. Example: 100 m above elevationBaseline at Y = 0, zoom
            // 0 and elevationScale 1 gives about 2.5e-6 local units before localMapBaseHeight is
            // added.
            double scalingFactorAtLocalMercator = System.Math.Cosh(2 * System.Math.PI * lookupCoord.Y);
            double scaledAltitude = elevationScale * altitude * scalingFactorAtLocalMercator * (zoomFactor / EquatorialCircumferenceInWgs84Meters);

            scaledAltitude += localMapBaseHeight;

            // Local origin is map center
            return new float4((float) scaledMeo.X, (float) scaledAltitude, (float) scaledMeo.Y, 1);
        }

        /// <summary>
        /// Get the LatLonAlt representing a point in space from the perspective of the map.
        /// </summary>
        [GenerateTestsForBurstCompatibility]
        public readonly LatLonAlt TransformWorldPointToLatLonAlt(in float3 worldSpace) {
            float4 mapLocalSpace = math.mul(mapWorldToLocal, new float4(worldSpace, 1f));

            MercatorCoordinate result = TransformLocalPointToMercatorWithAltitude(mapLocalSpace, out double altitude);
            // Y is clamped to [-0.5, 0.5] before ToLatLon, but the altitude was already derived
            // from the unclamped Y.
            result = new MercatorCoordinate(result.X, math.clamp(result.Y, -0.5, 0.5));


            var latLon = result.ToLatLon();
            return new LatLonAlt(latLon, altitude);
        }

        [GenerateTestsForBurstCompatibility]
        readonly MercatorCoordinate TransformLocalPointToMercatorWithAltitude(float4 point, out double alt) {
            MercatorCoordinate result = TransformLocalPointToMercator(point);

            double scalingFactorAtLocalMercator = System.Math.Cosh(2 * System.Math.PI * result.Y);

            double zoomFactor = math.pow(2.0, zoomLevel);
            // Exact inverse of the forward altitude scale; an elevationScale of zero makes the
            // altitude infinite or NaN.
            var inverseElevationScale = EquatorialCircumferenceInWgs84Meters / zoomFactor / scalingFactorAtLocalMercator / elevationScale;

            alt = (point.y - localMapBaseHeight) * inverseElevationScale + elevationBaseline;
            return result;
        }

        [GenerateTestsForBurstCompatibility]
        readonly MercatorCoordinate TransformLocalPointToMercator(float4 point) {
            double zoomFactor = math.pow(2.0, zoomLevel);

            // Reverses the forward mapping: local z becomes Mercator Y, and dividing by
            // 2^zoomLevel before adding mapCenter undoes the scaling.
            var pointInLocalSpaceMeo = new MercatorCoordinate(point.x, point.z) / zoomFactor;
            MercatorCoordinate lookupCoord = mapCenter + pointInLocalSpaceMeo;
            return lookupCoord;
        }
    }
}
