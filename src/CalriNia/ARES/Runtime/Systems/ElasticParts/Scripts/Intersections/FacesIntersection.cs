/*
 * Casts a grid of rays along +Z from the min-z face to the max-z face of the bounds, one per
 * sampled (x, y) position, and hands them to the base class's two-pass raycast. The outer loop
 * variable named z walks the Y range.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Collections;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections
{
    public class FacesIntersection : IntersectionAlgorithm
    {
        public FacesIntersection(Bounds bounds, string targetLayerName) : base(bounds, targetLayerName)
        {
        }

        public override async Task<List<RaycastHit[]>> Intersect()
        {
            var size = RaycastCountPerAxis;
            var raycastCommands =
                new NativeList<RaycastCommand>(size * size,
                    Allocator.TempJob);

            // A step that is not positive (zero height, or NaN when all extents are zero) jumps
            // the coordinate to infinity, so that axis yields a single sample.
            for (var z = Bounds.min.y; z <= Bounds.max.y; z = RayCastStepY > 0f ? z + RayCastStepY : float.PositiveInfinity)
            {
                for (var x = Bounds.min.x; x <= Bounds.max.x; x = RayCastStepX > 0f ? x + RayCastStepX : float.PositiveInfinity)
                {
                    var point1 = new Vector3(x, z, Bounds.min.z);
                    var point2 = new Vector3(x, z, Bounds.max.z);

                    var direction = point2 - point1;

                    var distance = Vector3.Distance(point1, point2);
                    var raycastCommand = new RaycastCommand(point1, direction.normalized, distance, TargetLayer);
                    raycastCommands.Add(raycastCommand);
                }
            }

            var result = await IntersectAsync(raycastCommands.AsArray());
            
            // Disposed only after the await, because IntersectAsync reads these commands again to
            // build its second pass.
            raycastCommands.Dispose();

            return result;
        }
    }
}
