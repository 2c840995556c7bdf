/*
 * Answers height and normal queries against a square grid of sampled terrain heights and normals,
 * seen from a camera whose local space spans ±MapSizeX by ±MapSizeY. Callers first load the native
 * arrays and the current frame's matrices and sizes. The Historical methods also need an earlier
 * frame and its map transform. Each query maps a world point into camera-local space, turns local
 * x and y into texel indices, and reads the flat arrays at x + y * Resolution. Historical queries
 * pass through latitude/longitude/altitude to find where a current world point lay in the earlier
 * frame, and RaymarchToCamHeight clips a ray to the grid bounds and steps it texel by texel until
 * it falls below the sampled height.
 */
using System.Runtime.CompilerServices;
using _Absorber.Core.Maps.Jobs;
using Microsoft.Geospatial;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;
using float2 = Unity.Mathematics.float2;
using float3 = Unity.Mathematics.float3;
using float4 = Unity.Mathematics.float4;
using float4x4 = Unity.Mathematics.float4x4;
using Plane = UnityEngine.Plane;
using Ray = UnityEngine.Ray;

namespace _Absorber.Core.Services.Camera
{
    [GenerateTestsForBurstCompatibility]
    public struct CamHeightStruct
    {
        /// <summary>
        /// Flat Resolution × Resolution grid of heights, row-major with index x + y * Resolution.
        /// Its values are compared directly with world y. The attribute lets parallel jobs read any
        /// index.
        /// </summary>
        [NativeDisableParallelForRestriction]
        private NativeArray<float> _depthPoints;
        
        /// <summary>
        /// Normals laid out on the same grid as _depthPoints and indexed the same way.
        /// </summary>
        [NativeDisableParallelForRestriction]
        private NativeArray<Vector3> _normalPoints;
        
        private MapFrameVars _frame;
        
        /// <summary>
        /// Frame stored by LoadHistoricalFrame. Its matrix, resolution and map size drive the
        /// Historical lookups, while _frame drives all the others.
        /// </summary>
        private MapFrameVars _historicalFrame;
        
        /// <summary>
        /// Map transform for the earlier frame, used to convert between its world points and
        /// latitude/longitude/altitude.
        /// </summary>
        private MapJobStruct _historicalData;

        /// <summary>
        /// Stores the array handles, so queries read the caller's buffers directly and this struct
        /// never disposes them. The arrays must hold at least Resolution * Resolution elements for
        /// whichever frame indexes them.
        /// </summary>
        public void LoadNativeArrays(NativeArray<float> depth, NativeArray<Vector3> normal)
        {
            _depthPoints = depth;
            _normalPoints = normal;
        }
        
        /// <summary>
        /// mapSize must have at least two entries: index 0 becomes MapSizeX and index 1 becomes
        /// MapSizeY. A shorter array throws IndexOutOfRangeException.
        /// </summary>
        public void LoadCameraData(Matrix4x4 worldToLocal, Matrix4x4 localToWorld, int res, float camSize, float camDist, float aspectRatio, float[] mapSize)
        {
            _frame = new MapFrameVars(worldToLocal, localToWorld, res, camSize, camDist, aspectRatio, mapSize[0], mapSize[1]);
        }

        public void LoadHistoricalFrame(MapFrameVars frame)
        {
            _historicalFrame = frame;
        }

        public void LoadHistoricalData(MapJobStruct data)
        {
            _historicalData = data;
        }

        public MapFrameVars GetCurrentFrame()
        {
            return _frame;
        }

        [GenerateTestsForBurstCompatibility]
        public Vector3 WorldPosToAltPos(Vector3 worldPos)
        {
            // Local x runs from -MapSizeX to +MapSizeX across the grid. With Resolution 512 and
            // MapSizeX 10, local x 5 gives 512 * (0.5 + 1) / 2 = 384, while local x 10 gives 512,
            // which the clamp below pulls to 511.
            var localPos = _frame.WorldToLocalMatrix.MultiplyPoint3x4(worldPos);
            var x = (int) (_frame.Resolution * (localPos.x / _frame.MapSizeX + 1f) / 2f);
            var y = (int) (_frame.Resolution * (localPos.y / _frame.MapSizeY + 1f) / 2f);
            // Clamping makes points outside the grid read the nearest edge texel instead of
            // indexing out of range. IsPositionInBox tells callers whether that happened.
            x = math.clamp(x, 0, _frame.Resolution - 1);
            y = math.clamp(y, 0, _frame.Resolution - 1);
            var height = _depthPoints[x + y * _frame.Resolution];
            
            
            // Only y changes: the input's x and z are kept, and y becomes the sampled height.
            return new Vector3(worldPos.x, height, worldPos.z);
        }
        
        [GenerateTestsForBurstCompatibility]
        public Vector3 WorldPosToNormal(Vector3 worldPos)
        {
            // Uses the same texel mapping and edge clamping as WorldPosToAltPos, but reads the
            // normal grid instead.
            var localPos = _frame.WorldToLocalMatrix.MultiplyPoint3x4(worldPos);
            var x = (int) (_frame.Resolution * (localPos.x / _frame.MapSizeX + 1f) / 2f);
            var y = (int) (_frame.Resolution * (localPos.y / _frame.MapSizeY + 1f) / 2f);
            x = math.clamp(x, 0, _frame.Resolution - 1);
            y = math.clamp(y, 0, _frame.Resolution - 1);
            
            return _normalPoints[x + y * _frame.Resolution];
        }
        
        [GenerateTestsForBurstCompatibility]
        public float3 HistoricalElevationToWorldElevation(float3 histPos, in MapJobStruct currentMapData)
        {
            // Keeps the x and z of a point in the earlier frame's world. Its y is replaced with
            // the altitude that the same geographic point has in the current map's world.
            var lla = _historicalData.TransformWorldPointToLatLonAlt(in histPos);
            histPos.y = currentMapData.TransformLatLonAltToWorldPoint(lla).y;
            return histPos;
        }
        
        [GenerateTestsForBurstCompatibility]
        public Vector3 HistoricalWorldPosToNormal(Vector3 worldPos, in MapJobStruct currentMapData)
        {
            // Finds where the current world point lay in the earlier frame's world. The result is
            // a float4 with w = 1, so math.mul also applies the matrix translation.
            var historicalWorldPos = WorldPositionToHistoricalPosition(worldPos, in currentMapData);
            
            var localPos = math.mul((float4x4) _historicalFrame.WorldToLocalMatrix, historicalWorldPos);
            var x = (int) (_historicalFrame.Resolution * (localPos.x / _historicalFrame.MapSizeX + 1f) / 2f);
            var y = (int) (_historicalFrame.Resolution * (localPos.y / _historicalFrame.MapSizeY + 1f) / 2f);
            x = math.clamp(x, 0, _historicalFrame.Resolution - 1);
            y = math.clamp(y, 0, _historicalFrame.Resolution - 1);
            
            // Indexes the same normal array using the earlier frame's resolution and extent.
            return _normalPoints[x + y * _historicalFrame.Resolution];
        }

        [GenerateTestsForBurstCompatibility]
        public bool IsPositionInBox(Vector3 worldPos)
        {
            var localPos = _frame.WorldToLocalMatrix.MultiplyPoint3x4(worldPos);
            var x = (int) (_frame.Resolution * (localPos.x / _frame.MapSizeX + 1f) / 2f);
            var y = (int) (_frame.Resolution * (localPos.y / _frame.MapSizeY + 1f) / 2f);
            // There is no clamp here: an index below 0 or at or past Resolution means outside. The
            // int cast truncates toward zero, so an index between -1 and 0 becomes 0 and counts as
            // inside.
            if (x < 0 || x >= _frame.Resolution || y < 0 || y >= _frame.Resolution)
            {
                return false;
            }
            return true;
        }
        
        [GenerateTestsForBurstCompatibility]
        public bool IsAboveGround(Vector3 worldPos)
        {
            var localPos = _frame.WorldToLocalMatrix.MultiplyPoint(worldPos);
            
            // Points beyond the camera's half extent (CameraSize * AspectRatio across, CameraSize
            // up) count as above ground without any sampling. With CameraSize 10 and AspectRatio
            // 1.5, that box is |x| ≤ 15 and |y| ≤ 10.
            if (math.abs(localPos.x) > _frame.CameraSize * _frame.AspectRatio || math.abs(localPos.y) > _frame.CameraSize)
            {
                // Not within 3d box
                return true;
            }
            
            var x = (int) (_frame.Resolution * (localPos.x / _frame.MapSizeX + 1f) / 2f);
            var y = (int) (_frame.Resolution * (localPos.y / _frame.MapSizeY + 1f) / 2f);
            x = math.clamp(x, 0, _frame.Resolution - 1);
            y = math.clamp(y, 0, _frame.Resolution - 1);

            var height = _depthPoints[x + y * _frame.Resolution];
            
            // A point exactly at the sampled height counts as not above ground.
            return worldPos.y > height;
        }

        [GenerateTestsForBurstCompatibility]
        public float3 HistoricalWorldPositionToSurfacePosition(float3 worldPos, in MapJobStruct currentMapData)
        {
            // Works like HistoricalWorldPosToNormal, but samples the height grid and returns the
            // input x and z with that height.
            var histPos = WorldPositionToHistoricalPosition(worldPos, in currentMapData);
            
            var localPos = math.mul((float4x4) _historicalFrame.WorldToLocalMatrix, histPos);
            var x = (int) (_historicalFrame.Resolution * (localPos.x / _historicalFrame.MapSizeX + 1f) / 2f);
            var y = (int) (_historicalFrame.Resolution * (localPos.y / _historicalFrame.MapSizeY + 1f) / 2f);
            x = math.clamp(x, 0, _historicalFrame.Resolution - 1);
            y = math.clamp(y, 0, _historicalFrame.Resolution - 1);

            var height = _depthPoints[x + y * _historicalFrame.Resolution];
            
            return new float3(worldPos.x, height, worldPos.z);
        }

        [GenerateTestsForBurstCompatibility]
        public float4 TransformLatLonAltToHistoricalWorldPoint(LatLonAlt lla)
        {
            // w = 1 marks the value as a point, so math.mul with a 4×4 matrix applies its
            // translation.
            return new float4(_historicalData.TransformLatLonAltToWorldPoint(lla), 1);
        }

        [GenerateTestsForBurstCompatibility]
        public Vector3 GetMidpointInWorldY()
        {
            // The local origin is the centre of the grid; it is taken to world space and then
            // given the height sampled there.
            return WorldPosToAltPos(_frame.LocalToWorldMatrix.MultiplyPoint(Vector3.zero));
        }

        [GenerateTestsForBurstCompatibility]
        public bool RaymarchToCamHeight(Ray ray, out Vector3 hitPoint, out float hitDepth)
        {
            // The comparison is exact, so only rays pointing exactly straight up or down take this
            // shortcut. hitPoint is the clamped sample under the origin and hitDepth is the
            // origin's height above it, while the return value says whether the origin lies over
            // the grid.
            if (ray.direction == Vector3.up || ray.direction == Vector3.down)
            {
                hitPoint = WorldPosToAltPos(ray.origin);
                hitDepth = ray.origin.y - hitPoint.y;
                
                return IsPositionInBox(ray.origin);
            }
            
            // These defaults stay in place on every false return below.
            hitPoint = Vector3.positiveInfinity;
            hitDepth = float.PositiveInfinity;

            // Corners of the grid in camera-local space, at z = 0.
            var bottomLeft = new Vector3(-_frame.MapSizeX, -_frame.MapSizeY, 0);
            var topLeft = new Vector3(-_frame.MapSizeX, _frame.MapSizeY, 0);
            var bottomRight = new Vector3(_frame.MapSizeX, -_frame.MapSizeY, 0);
            var topRight = new Vector3(_frame.MapSizeX, _frame.MapSizeY, 0);
            
            // Each bounding plane's normal points into the grid, so an origin inside the bounds is
            // on the positive side of all four planes.
            var boundPlaneBottom = new Plane(Vector3.up, bottomLeft);
            var boundPlaneTop = new Plane(Vector3.down, topRight);
            var boundPlaneLeft = new Plane(Vector3.right, topLeft);
            var boundPlaneRight = new Plane(Vector3.left, bottomRight);

            // The ray is clipped and marched in local space, where the grid bounds are
            // axis-aligned. The direction is renormalized after the matrix transform.
            float3 localRayOrigin = _frame.WorldToLocalMatrix.MultiplyPoint(ray.origin);
            var localRayDir = math.normalize((float3) _frame.WorldToLocalMatrix.MultiplyVector(ray.direction));
            var localRay = new Ray(localRayOrigin, localRayDir);
            
            // Plane.Raycast reports no hit for a ray parallel to a plane or meeting it behind the
            // origin. A ray along local z therefore hits nothing and never reaches the step-size
            // division with both x and y zero.
            var hitBottom = LinePlaneIntersection(localRay, boundPlaneBottom, out var intersectionBottom);
            var hitTop = LinePlaneIntersection(localRay, boundPlaneTop, out var intersectionTop);
            var hitLeft = LinePlaneIntersection(localRay, boundPlaneLeft, out var intersectionLeft);
            var hitRight = LinePlaneIntersection(localRay, boundPlaneRight, out var intersectionRight);

            var totalHits = (hitLeft ? 1 : 0) + (hitTop ? 1 : 0) + (hitBottom ? 1 : 0) + (hitRight ? 1 : 0);

            // Zero hits means the ray misses the grid bounds. More than two happens when a
            // crossing lands on a corner and counts for two planes, and such rays are rejected.
            if (totalHits <= 0 || totalHits > 2)
            {
                return false;
            }

            float3 midpoint;
            // A single forward crossing means the origin is inside the bounds and the ray only
            // exits, so marching starts at the origin itself.
            if (totalHits == 1)
            {
                midpoint = localRayOrigin;
            }
            else
            {
                // Two crossings are the entry and exit points. They are gathered in fixed bottom,
                // right, top, left order, and the one nearer the origin becomes the start.
                var intersections = new float3[2];
                var idx = 0;

                if (hitBottom)
                {
                    intersections[idx] = intersectionBottom;
                    ++idx;
                }

                if (hitRight)
                {
                    intersections[idx] = intersectionRight;
                    ++idx;
                }

                if (hitTop)
                {
                    intersections[idx] = intersectionTop;
                    ++idx;
                }

                if (hitLeft)
                {
                    intersections[idx] = intersectionLeft;
                }

                midpoint =  math.distance(intersections[0], localRayOrigin) < math.distance(intersections[1], localRayOrigin) ?  intersections[0] : intersections[1];
            }

            // If localRayDir.x is 0, its term in the step size divides to infinity and math.min
            // takes the y term, and likewise the other way round.
            var marchTotal = 0;
            // Steps are sized so the ray advances about one texel per step along the axis it
            // crosses fastest; for MapSizeX 1 and Resolution 512 that is 2/512 in local units.
            var stepSize = math.min(2f * _frame.MapSizeX / _frame.Resolution / math.abs(localRayDir.x), 2f * _frame.MapSizeY / _frame.Resolution / math.abs(localRayDir.y)) * localRayDir;
            // The first sample is one step past the start, so the boundary point itself is never
            // tested.
            var point = midpoint + stepSize;

            // The loop ends with no hit once the point leaves the grid in x or y.
            while (MarchPointToTexturePoint(point.xy, out var hitY))
            {
                // The cap of 2 * Resolution steps bounds the loop; with Resolution 512 that allows
                // 1024 samples.
                if (marchTotal > _frame.Resolution * 2)
                {
                    break;
                }

                // Once the point's local z falls below 0.5, the march stops with no hit.
                if (point.z < 0.5f)
                {
                    return false;
                }

                var candidateHit = _frame.LocalToWorldMatrix.MultiplyPoint(point);
                
                // A hit is the first sample whose stored height is above the march point's world
                // y. hitPoint is that sample's world position, so it is only accurate to one step,
                // and hitDepth receives the stored height itself rather than a difference.
                if (hitY > candidateHit.y)
                {
                    hitDepth = hitY;
                    hitPoint = candidateHit;
                    return true;
                }

                point += stepSize;
                ++marchTotal;
            }

            return false;
        }
        
        /// <summary>
        /// Intersects the ray with one bounding plane and accepts the hit only if it lies within
        /// the grid's extent along the plane's other axis. hitPoint keeps the raw hit even when
        /// that check fails.
        /// </summary>
        private bool LinePlaneIntersection(Ray ray, Plane plane, out Vector3 hitPoint)
        {
            hitPoint = Vector3.positiveInfinity;

            if (!plane.Raycast(ray, out var dist))
            {
                return false;
            }

            hitPoint = ray.GetPoint(dist);

            // The top and bottom planes have no x in their normal, so x is range-checked there;
            // for left and right, y is checked. Each range is inclusive at ±MapSize.
            if (plane.normal.x == 0 && (hitPoint.x > _frame.MapSizeX || hitPoint.x < -_frame.MapSizeX))
            {
                return false;
            }
            
            if (plane.normal.y == 0 && (hitPoint.y > _frame.MapSizeY || hitPoint.y < -_frame.MapSizeY))
            {
                return false;
            }
            
            return true;
        }
        
        [GenerateTestsForBurstCompatibility]
        private float4 WorldPositionToHistoricalPosition(float3 worldPos, in MapJobStruct currentMapData)
        {
            // Converts the current world point to latitude/longitude/altitude through the current
            // map, then back to a world point through the earlier map.
            var lla = currentMapData.TransformWorldPointToLatLonAlt(in worldPos);
            return TransformLatLonAltToHistoricalWorldPoint(lla);
        }

        [GenerateTestsForBurstCompatibility]
        private bool MarchPointToTexturePoint(float2 marchPoint, out float depth)
        {
            // Uses the same texel mapping as IsPositionInBox. When the point is outside, depth
            // stays +infinity and false is returned.
            depth = float.PositiveInfinity;
            var x = (int) (_frame.Resolution * (marchPoint.x / _frame.MapSizeX + 1f) / 2f);
            var y = (int) (_frame.Resolution * (marchPoint.y / _frame.MapSizeY + 1f) / 2f);
            if (x < 0 || x >= _frame.Resolution || y < 0 || y >= _frame.Resolution)
            {
                return false;
            }
            depth = _depthPoints[x + y * _frame.Resolution];
            return true;
        }
    }

    /// <summary>
    /// Immutable set of one frame's camera matrices, grid resolution, camera extent and map
    /// half-sizes. As a record struct it compares by value, and Deconstruct allows tuple-style
    /// unpacking into all eight values.
    /// </summary>
    public readonly record struct MapFrameVars
    {
        public MapFrameVars(Matrix4x4 WorldToLocalMatrix, Matrix4x4 LocalToWorldMatrix, int Resolution, float CameraSize, float CameraDistance, float AspectRatio, float MapSizeX, float MapSizeY)
        {
            this.WorldToLocalMatrix = WorldToLocalMatrix;
            this.LocalToWorldMatrix = LocalToWorldMatrix;
            this.Resolution = Resolution;
            this.CameraSize = CameraSize;
            this.CameraDistance = CameraDistance;
            this.AspectRatio = AspectRatio;
            this.MapSizeX = MapSizeX;
            this.MapSizeY = MapSizeY;
        }

        public Matrix4x4 WorldToLocalMatrix { get; init; }
        public Matrix4x4 LocalToWorldMatrix { get; init; }
        public int Resolution { get; init; }
        public float CameraSize { get; init; }
        public float CameraDistance { get; init; }
        public float AspectRatio { get; init; }
        public float MapSizeX  { get; init; }
        public float MapSizeY  { get; init; }

        public void Deconstruct(out Matrix4x4 WorldToLocalMatrix, out Matrix4x4 LocalToWorldMatrix, out int Resolution, out float CameraSize, out float CameraDistance, out float AspectRatio, out float MapSizeX, out float MapSizeY)
        {
            WorldToLocalMatrix = this.WorldToLocalMatrix;
            LocalToWorldMatrix = this.LocalToWorldMatrix;
            Resolution = this.Resolution;
            CameraSize = this.CameraSize;
            CameraDistance = this.CameraDistance;
            AspectRatio = this.AspectRatio;
            MapSizeX = this.MapSizeX;
            MapSizeY = this.MapSizeY;
        }
    }
}
