/*
 * Casts a grid of rays along +Y from the min-y face across the full height of the bounds, one per
 * (x, z) cell, and passes them to the base class's two-pass raycast.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Collections;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Intersections
{
    public class VerticalIntersection : IntersectionAlgorithm
    {
        public VerticalIntersection(Bounds bounds, string targetLayerName) : base(bounds, targetLayerName)
        {
        }

        public override async Task<List<RaycastHit[]>> Intersect()
        {
            var size = RaycastCountPerAxis;
            var raycastCommands =
                new NativeList<RaycastCommand>(size * size,
                    Allocator.TempJob);

            // Samples sit at cell centres, starting half a step in. A 1-unit width with 245 rays
            // per axis yields x = 1/490, 3/490 and so on, about 245 samples.
            for (var x = Bounds.min.x + RayCastStepX / 2; x <= Bounds.max.x; x += RayCastStepX)
            {
                for (var z = Bounds.min.z + RayCastStepZ / 2; z <= Bounds.max.z; z += RayCastStepZ)
                {
                    var point1 = new Vector3(x, Bounds.min.y, z);
                    var point2 = new Vector3(x, Bounds.max.y, z);

                    var direction = point2 - point1;

                    var distance = Vector3.Distance(point1, point2);

                    var raycastCommand = new RaycastCommand(point1, direction, distance, TargetLayer);
                    raycastCommands.Add(raycastCommand);
                }
            }

            var result = await IntersectAsync(raycastCommands.AsArray());
            raycastCommands.Dispose();

            return result;
        }
    }
}
