/*
 * Shared machinery for raycasting a grid through a bounding box. The constructor derives a
 * per-axis ray count and step sizes from the box. Each subclass builds its grid of commands from
 * these and calls IntersectAsync. That method runs the commands as a Unity job batch, then casts a
 * second ray from just beyond every first hit to the end of the original ray. The results, one or
 * two hits for each ray that hit something, are appended to RaycastHits and returned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections
{
    /// <summary>
    /// Baseclass for intersection algorithms. 
    /// </summary>
    public abstract class IntersectionAlgorithm
    {
        /// <summary>
        /// Also divides the ray direction when offsetting the second-pass start, so for a unit
        /// direction the second ray begins 0.0001 units past the first hit.
        /// </summary>
        private const int RaycastsCount = 10000;
        public float RaycastCountValue => RaycastsCount;
        public int AllHitsCount { get; protected set; } = 0;

        public abstract Task<List<RaycastHit[]>> Intersect();

        protected int RaycastCountPerAxis { get; }

        protected int TargetLayer { get; }

        protected Bounds Bounds;

        protected readonly List<(Vector3 startPoint, Vector3 endPoint)> DebugLines = new();

        /// <summary>
        /// Stores the one or two RayResults of every raycast along the filter direction
        /// </summary>
        protected readonly List<RaycastHit[]> RaycastHits = new();

        protected readonly float RayCastStepX;
        protected readonly float RayCastStepY;
        protected readonly float RayCastStepZ;

        public IntersectionAlgorithm(Bounds bounds, string targetLayerName)
        {
            Bounds = bounds;

            // Use bitshifting to get the layer, documentation: https://docs.unity3d.com/ScriptReference/LayerMask-value.html
            TargetLayer = 1 << LayerMask.NameToLayer(targetLayerName);

            // This is the sum of the three extents scaled by 10000, and the count per axis is the
            // rounded square root of twice that. Example: a 1×1×1 box gives 30000, total 60000,
            // sqrt ≈ 244.9, so 245 rays per axis and a step of 1/245 on each axis.
            float boundsSum = (bounds.max.x - bounds.min.x + (bounds.max.y - bounds.min.y) +
                               (bounds.max.z - bounds.min.z)) * 10000;

            float total = boundsSum * 2;
            RaycastCountPerAxis = Mathf.RoundToInt(Mathf.Sqrt(total));

            // An axis with zero extent gets step 0, and if all extents are zero the count is 0 and
            // every step is NaN. The loops in FacesIntersection and SideIntersection jump to
            // infinity when the step is not positive.
            RayCastStepX = (bounds.max.x - bounds.min.x) / RaycastCountPerAxis;
            RayCastStepY = (bounds.max.y - bounds.min.y) / RaycastCountPerAxis;
            RayCastStepZ = (bounds.max.z - bounds.min.z) / RaycastCountPerAxis;
        }

        public List<(Vector3 startPoint, Vector3 endPoint)> GetDebugLines() => DebugLines;

        protected async Task<List<RaycastHit[]>> IntersectAsync(NativeArray<RaycastCommand> raycastCommands)
        {
            var raycastResults =
                new NativeArray<RaycastHit>(raycastCommands.Length, Allocator.TempJob,
                    NativeArrayOptions.UninitializedMemory);

            JobHandle jobHandle =
                RaycastCommand.ScheduleBatch(raycastCommands, raycastResults, 1);

            // WaitUntil polls once per player-loop tick without blocking the main thread. Complete
            // is still required before the results are read here.
            await UniTask.WaitUntil(() => jobHandle.IsCompleted);
            jobHandle.Complete();

            const int intialCapacity = 500;
            var backwardsRaycastCommands =
                new NativeList<RaycastCommand>(intialCapacity, Allocator.TempJob);

            List<RaycastHit> forwardsRaycastResults = new(intialCapacity);

            for (int i = 0; i < raycastResults.Length; i++)
            {
                RaycastHit raycastHit = raycastResults[i];
                // Rays that missed have a null collider, and hits at distance 0 are dropped too.
                // Only surviving rays get a second-pass command, so index i in
                // forwardsRaycastResults and in backwardsRaycastCommands refers to the same
                // original ray.
                if (raycastHit.collider != null && raycastHit.distance > 0)
                {
                    // Now we need to store the forwards result separately, so that we can later use it to build the one or two intersection points
                    forwardsRaycastResults.Add(raycastHit);

                    var raycastCommand = raycastCommands[i];

                    // Starts just past the first hit along the same direction and covers the rest
                    // of the original ray's length, so the next surface further along is found.
                    var backwardsRaycastStart = raycastHit.point + raycastCommand.direction / RaycastsCount;
                    float distance = raycastCommand.distance - raycastHit.distance;
                    Vector3 direction = raycastCommand.direction;
                    var backwardsRaycastCommand =
                        new RaycastCommand(backwardsRaycastStart, direction, distance, TargetLayer);
                    backwardsRaycastCommands.Add(backwardsRaycastCommand);
                }
            }

            var backwardsRaycastResults =
                new NativeArray<RaycastHit>(backwardsRaycastCommands.Length, Allocator.TempJob,
                    NativeArrayOptions.UninitializedMemory);

            jobHandle =
                RaycastCommand.ScheduleBatch(backwardsRaycastCommands.AsArray(), backwardsRaycastResults, 1);

            await UniTask.WaitUntil(() => jobHandle.IsCompleted);
            jobHandle.Complete();

            // Pairs each first hit with its second-pass result by shared index. A ray whose second
            // pass found nothing stores a one-element array.
            RaycastHits.Capacity = backwardsRaycastResults.Length;
            for (var i = 0; i < backwardsRaycastResults.Length; i++)
            {
                var hit = backwardsRaycastResults[i];
                var hadValidSecondHit = hit.collider != null && hit.distance > 0;
                RaycastHits.Add(hadValidSecondHit
                    ? new[] { forwardsRaycastResults[i], hit }
                    : new[] { forwardsRaycastResults[i] });
            }


            AllHitsCount = RaycastHits.Count;
            // Free the memory allocated earlier
            raycastResults.Dispose();
            backwardsRaycastCommands.Dispose();
            backwardsRaycastResults.Dispose();

            return RaycastHits;
        }
    }
}
