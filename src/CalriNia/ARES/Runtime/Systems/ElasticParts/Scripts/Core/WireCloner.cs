/*
 * Builds CurveWireSettings (a diameter, a centreline CurvePath and the mesh material) from an
 * existing wire mesh by raycasting against it. CloneAsync gives the target a MeshCollider on the
 * generation layer for the duration of the work, picks a strategy by wire type, and afterwards
 * destroys the collider and sets the layer to Default. The Regular path merges side and face hits,
 * measures diameters from hit pairs, turns each pair into its midpoint, thins and reorders those
 * points on a thread pool, adds the mesh's first and last vertices as ends, and smooths the
 * result. The Vertical path filters face hits with a Y filter and uses their centres directly.
 * Intermediate state is kept in fields that CloneAsync sets and later steps read, so calls on one
 * instance should not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core.Enums;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Filters;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings.MeshCreation;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Tools;
using UnityEngine;
using IntersectionPoint = CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections.IntersectionPoint;
using Mesh = UnityEngine.Mesh;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core
{
    [ExecuteInEditMode]
    public class WireCloner : MonoBehaviour
    {
        /// <summary>
        /// References are taken from the target in CloneAsync and read by SetMainPoints, SortAsync
        /// and SetSettings.
        /// </summary>
        private MeshRenderer meshRenderer;
        private MeshFilter meshFilter;
        private MeshCollider meshCollider;

        /// <summary>
        /// The average distance between the first two hits of each ray with at least two hits.
        /// CalculateDiameters sets it, and it becomes the thinning distance and the output wire
        /// diameter.
        /// </summary>
        private float diameter;
        /// <summary>
        /// The largest such hit distance. It is the upper bound in FilterRaycastHitsByDistance.
        /// </summary>
        private float maxDiameter;
        private float length;
        
        /// <summary>
        /// Null before the first CloneAsync call, or when the renderer has been destroyed.
        /// </summary>
        public Material GetTargetMaterial => meshRenderer ? meshRenderer.sharedMaterial : null;
        
        /// <summary>
        /// Neighbour radius for SmoothPoints. A value of 0 skips smoothing.
        /// </summary>
        private int smoothFactor;
        
        public async Task<CurveWireSettings> CloneAsync(GameObject targetGameObject, TypeOfWire typeOfWire, int smoothFactor = 1)
        {
            meshRenderer = targetGameObject.GetComponent<MeshRenderer>();
            meshFilter = targetGameObject.GetComponent<MeshFilter>();
            // An existing MeshCollider is reused, otherwise one is added. In both cases it is
            // destroyed once the intersection work is done.
            meshCollider = targetGameObject.TryGetComponent(out MeshCollider component) ? component : targetGameObject.AddComponent<MeshCollider>();

            if (meshFilter == null || meshRenderer == null)
            {
                throw new Exception("Please set references `meshFilter` and `meshRenderer`");
            }

            this.smoothFactor = smoothFactor;
            // World-space bounds that both intersection classes use to place their rays.
            var bounds = meshRenderer.bounds;
            CurveWireSettings result;

            // The object is moved onto the layer whose name is also given to the intersection
            // classes.
            var layerId = LayerMask.NameToLayer(FlexiblePartsLayerProvider.GenerationLayerName);
            targetGameObject.layer = layerId;
            
            switch (typeOfWire)
            {
                case TypeOfWire.Regular:
                    result =  await GetSettingsForOtherWiresAsync(bounds);
                    break;
                
                case TypeOfWire.Vertical:
                    result = await GetSettingsForVerticalWires(bounds);
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException(nameof(typeOfWire), typeOfWire, null);
            }
            
            // Destroy is used in play mode and DestroyImmediate in edit mode, because the class
            // also runs in the editor and deferred destruction is not available there.
            if (Application.isPlaying) Destroy(meshCollider); else DestroyImmediate(meshCollider);
            // Resets the layer to Default, whatever layer the object had before.
            targetGameObject.layer = LayerMask.NameToLayer("Default");

            return result;
        }

        private async Task<CurveWireSettings> GetSettingsForVerticalWires(Bounds bounds)
        {
            var facesIntersection = new FacesIntersection(bounds, FlexiblePartsLayerProvider.GenerationLayerName);
            return await Intersect(facesIntersection, TypeOfFilter.Y);
        }

        private async Task<CurveWireSettings> GetSettingsForOtherWiresAsync(Bounds bounds)
        {
            var sideOrientedIntersectionAlgorithm = new SideIntersection(bounds, FlexiblePartsLayerProvider.GenerationLayerName);
            var facesIntersection = new FacesIntersection(bounds, FlexiblePartsLayerProvider.GenerationLayerName);

            // Each array is handled as the hits of one ray. Its first two hits are taken as the
            // two opposite walls of the wire.
            var sideHits = await sideOrientedIntersectionAlgorithm.Intersect();
            var hitsFromFaces = await facesIntersection.Intersect();
            
            var allHits = new List<RaycastHit[]>();
            
            allHits.AddRange(sideHits);
            allHits.AddRange(hitsFromFaces);
            
            // Must run before SortAsync, which reads diameter as its thinning distance.
            CalculateDiameters(allHits);

            var allIntersectionsPoints = CreateIntersectionPoints(allHits);

            var centers = GetCentersList(allIntersectionsPoints);
            // Ten thinning and reordering passes.
            var sortedList = await SortAsync(centers, 10);
            
            // Ends are added after sorting so the sort cannot move them. Smoothing then still
            // averages them with their neighbours, so with factor 1 the first point becomes the
            // mean of points 0 and 1.
            SetMainPoints(sortedList);
            
            var smoothedList = smoothFactor == 0 ? sortedList : SmoothPoints(sortedList, smoothFactor);
            
            return SetSettings(smoothedList);
        }

        /// <summary>
        /// Example: rays with hit gaps 0.02 and 0.04 give diameter 0.03 and maxDiameter 0.04. Rays
        /// with fewer than two hits are skipped. When no ray qualifies, the float division 0/0
        /// yields NaN for diameter and maxDiameter stays 0.
        /// </summary>
        private void CalculateDiameters(List<RaycastHit[]> allHits)
        {
            float maxHoleDistance = 0f;
            float avgHoleDistance = 0f;
            float totalHoleDistance = 0f;
            int hitsWithTwoPoints = 0;

            foreach (var raycastHits in allHits)
            {
                if (raycastHits.Length >= 2)
                {
                    hitsWithTwoPoints++;
                    Vector3 firstHit = raycastHits[0].point;
                    Vector3 secondHit = raycastHits[1].point;
                    float distanceBetweenHits = Vector3.Distance(firstHit, secondHit);
            
                    if (distanceBetweenHits > maxHoleDistance)
                    {
                        maxHoleDistance = distanceBetweenHits;
                    }
            
                    totalHoleDistance += distanceBetweenHits;
                }
            }
            
            avgHoleDistance = totalHoleDistance / hitsWithTwoPoints;

            diameter = avgHoleDistance;
            maxDiameter = maxHoleDistance;
        }

        /// <summary>
        /// Only arrays with exactly two hits become points. Arrays with more hits still count
        /// toward the diameters but are dropped here.
        /// </summary>
        private static List<IntersectionPoint> CreateIntersectionPoints(List<RaycastHit[]> allHits)
        {
            var allIntersectionsPoints = new List<IntersectionPoint>();

            foreach (var raycastHits in allHits)
            {
                if (raycastHits.Length == 2)
                {
                    var point = new IntersectionPoint(raycastHits[0].point, raycastHits[1].point);
                    allIntersectionsPoints.Add(point);
                }
            }

            return allIntersectionsPoints;
        }

        /// <summary>
        /// Uses the first and last entries of the mesh vertex array, converted to world space, as
        /// the path's endpoints. It mutates the given list in place.
        /// </summary>
        private void SetMainPoints(List<Vector3> targetList)
        {
            var mesh = meshFilter.sharedMesh;
            Vector3[] vertices = mesh.vertices;

            Vector3 firstVertex = meshFilter.transform.TransformPoint(vertices.First());
            Vector3 secondVertex = meshFilter.transform.TransformPoint(vertices.Last());

            targetList.Insert(0, firstVertex);
            targetList.Add(secondVertex);
        }
        
        /// <summary>
        /// Each output point is the mean of the points within smoothingFactor places of it, with
        /// the window cut off at the ends. Example with factor 1 and x values 0, 1, 5: the outputs
        /// are 0.5, 2 and 3.
        /// </summary>
        private List<Vector3> SmoothPoints(List<Vector3> points, int smoothingFactor)
        {
            var smoothedPoints = new List<Vector3>();

            for (int i = 0; i < points.Count; i++)
            {
                Vector3 smoothedPoint = Vector3.zero;
                int start = Mathf.Max(0, i - smoothingFactor);
                int end = Mathf.Min(points.Count - 1, i + smoothingFactor);

                for (int j = start; j <= end; j++)
                {
                    smoothedPoint += points[j];
                }

                smoothedPoint /= (end - start + 1);
                smoothedPoints.Add(smoothedPoint);
            }

            return smoothedPoints;
        }

        /// <summary>
        /// Each pass keeps only the points that lie farther than diameter from the last kept point,
        /// then reorders them greedily by nearest neighbour, starting at the point closest to the
        /// mesh's first vertex. Repeating the passes thins clusters further. Only the first pass
        /// reads the input list, and later passes build new lists.
        /// </summary>
        private async Task<List<Vector3>> SortAsync(List<Vector3> intercectionHits, int times)
        {
            var pointsList = intercectionHits;
            
            // Mesh data and the world-space start vertex are read before leaving the main thread,
            // because the Unity API must be called from it.
            var mesh = meshFilter.sharedMesh;
            var vertices = mesh.vertices;
            var startVertex = mesh.vertices[0];
            startVertex = meshFilter.transform.TransformPoint(startVertex);

            await UniTask.SwitchToThreadPool();

            for (int i = 0; i < times; i++)
            {
                var newList = new List<Vector3>();
                var nextPoint = vertices[0];
                foreach (var hit in pointsList)
                {
                    if (Vector3.Distance(hit, nextPoint) > diameter)
                    {
                        newList.Add(hit);
                        nextPoint = hit;
                    }
                }
            
                pointsList = newList; 
                SortByDistance(pointsList, startVertex); 
            }

            // Returns to the main thread so the caller can touch Unity objects again.
            await UniTask.SwitchToMainThread();
            return pointsList;
        }

        /// <summary>
        /// The Vertical path: hits are filtered and converted to centres with no thinning, sorting,
        /// end points or smoothing, so the path keeps the order the filter returns.
        /// </summary>
        private async Task<CurveWireSettings> Intersect(IntersectionAlgorithm algorithm, TypeOfFilter typeOfFilter)
        {
            var raycastHitsList = await algorithm.Intersect();
            
            var positionThreshold = GetPositionThreshold(algorithm);
            
            var uniquePoints = GetUniquePoints(raycastHitsList, positionThreshold, typeOfFilter);
            
            return SetSettings(GetCentersList(uniquePoints));
        }

        /// <summary>
        /// Example: 400 hits and a ray count of 20 give Round(Sqrt(400)) / 20 * 2 = 2. The ray
        /// count is held as a float so the division is not integer division.
        /// </summary>
        private float GetPositionThreshold(IntersectionAlgorithm intersection)
        {
            float raycastsCount = intersection.RaycastCountValue;
            return Mathf.Round(Mathf.Sqrt(intersection.AllHitsCount)) / raycastsCount * 2;
        }

        private List<IntersectionPoint> GetUniquePoints(List<RaycastHit[]> raycastHitsList, float thresholdPosition,
            TypeOfFilter typeOfFilter)
        {
            // Recomputes diameter and maxDiameter from these hits. The range filter and
            // SetSettings both read them.
            CalculateDiameters(raycastHitsList);

            var allIntersections = FilterRaycastHitsByDistance(raycastHitsList);
            
            // Z and Y use a fixed 0.001 tolerance, while XY uses the computed threshold. The
            // Vertical path passes Y.
            IntersectionFilter intersectionFilter = typeOfFilter switch
            {
                TypeOfFilter.Z => new ZFilter(0.001f),
                TypeOfFilter.XY => new XYFilter(thresholdPosition),
                TypeOfFilter.Y => new YFilter(0.001f),
                _ => throw new ArgumentOutOfRangeException(nameof(typeOfFilter), typeOfFilter, null)
            };
            
            return intersectionFilter.Filter(allIntersections);
        }
        
        /// <summary>
        /// Keeps the hit pairs whose gap lies between the average and the maximum, both inclusive.
        /// With gaps 0.02 and 0.04 the average is 0.03, so only the 0.04 pair survives.
        /// </summary>
        private List<IntersectionPoint> FilterRaycastHitsByDistance(List<RaycastHit[]> raycastHitsList)
        {
            var filteredIntersections = new List<IntersectionPoint>();

            foreach (var raycastHits in raycastHitsList)
            {
                if (raycastHits.Length >= 2) 
                {
                    var firstHit = raycastHits[0].point;
                    var secondHit = raycastHits[1].point;
                    var distance = Vector3.Distance(firstHit, secondHit);
                    if (distance <= maxDiameter && distance >= diameter)
                    {
                        var intersectionPoint = new IntersectionPoint(firstHit, secondHit); 
                        filteredIntersections.Add(intersectionPoint);
                    }
                }
            }

            return filteredIntersections;
        }
        
        /// <summary>
        /// Captures diameter as it stands at call time, together with the renderer's shared
        /// material.
        /// </summary>
        private CurveWireSettings SetSettings(List<Vector3> centeredPoints)
        {
            var centeredPath = new CurvePath(centeredPoints);

            return new CurveWireSettings(diameter, centeredPath, meshRenderer.sharedMaterial);
        }
        
        /// <summary>
        /// In-place greedy nearest-neighbour ordering. The point closest to startVertex is swapped
        /// to the front, then for each i the nearest remaining point is swapped into i + 1. The
        /// cost is O(n²). Squared distances give the same ordering without square roots.
        /// </summary>
        private void SortByDistance(List<Vector3> points, Vector3 startVertex)
        {
            int startIndex = GetStartPointIndex(points, startVertex);
            
            Vector3 startPoint = points[startIndex];
            
            if (startIndex != 0)
            {
                Vector3 temp = points[0];
                points[0] = startPoint;
                points[startIndex] = temp;
            }
            
            for (int i = 0; i < points.Count - 1; i++)
            {
                var currentPoint = points[i];
                float minDistance = float.MaxValue;

                int nextIndex = i + 1;
                for (int j = i + 1; j < points.Count; j++)
                {
                    var nextPoint = points[j];
                    float distance = (currentPoint - nextPoint).sqrMagnitude;
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nextIndex = j;
                    }
                }

                Vector3 temp = points[i + 1];
                points[i + 1] = points[nextIndex];
                points[nextIndex] = temp;
            }
        }

        /// <summary>
        /// The strict less-than keeps the earliest index when distances tie.
        /// </summary>
        private int GetStartPointIndex(List<Vector3> points, Vector3 startVertex)
        {
            int closestIndex = 0;
            float minDistance = Mathf.Infinity;

            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                float distance = Vector3.Distance(startVertex, point);
                
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestIndex = i;
                }
            }

            return closestIndex;
        }
        
        /// <summary>
        /// One centre per intersection point, in the same order.
        /// </summary>
        private List<Vector3> GetCentersList(List<IntersectionPoint> points) => points.Select(p => p.GetCenter()).ToList();
    }
}
