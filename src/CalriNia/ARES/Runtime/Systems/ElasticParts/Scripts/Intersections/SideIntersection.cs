/*
 * Casts a grid of rays along +X from the min-x face to the max-x face, one per sampled (y, z)
 * position, and passes them to the base class's two-pass raycast.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Collections;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections
{
    public class SideIntersection : IntersectionAlgorithm
    {
        public SideIntersection(Bounds bounds, string targetLayerName) : base(bounds, targetLayerName)
        {
        }

        public override async Task<List<RaycastHit[]>> Intersect()
        {
            var size = RaycastCountPerAxis;
            var raycastCommands =
                new NativeList<RaycastCommand>(size * size,
                    Allocator.TempJob);

            // Samples run from min to max inclusive in steps of the base step, so there are about
            // RaycastCountPerAxis + 1 per axis. A non-positive or NaN step ends the loop after one
            // sample.
            for (var z = Bounds.min.z; z <= Bounds.max.z; z = RayCastStepZ > 0f ? z + RayCastStepZ : float.PositiveInfinity)
            {
                for (var y = Bounds.min.y; y <= Bounds.max.y; y = RayCastStepY > 0f ? y + RayCastStepY : float.PositiveInfinity)
                {
                    var point1 = new Vector3(Bounds.min.x, y, z);
                    var point2 = new Vector3(Bounds.max.x, y, z);

                    var direction = point2 - point1;

                    var distance = Vector3.Distance(point1, point2);

                    var raycastCommand = new RaycastCommand(point1, direction.normalized, distance, TargetLayer);
                    raycastCommands.Add(raycastCommand);
                }
            }

            var result = await IntersectAsync(raycastCommands.AsArray());
            // Freed after the await, since IntersectAsync reads the commands again for its second
            // pass.
            raycastCommands.Dispose();

            return result;
        }
    }
}
