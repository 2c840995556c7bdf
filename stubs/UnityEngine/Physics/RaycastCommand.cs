// Stand-in for Unity's UnityEngine.RaycastCommand (physics module): batched raycasts; ScheduleBatch runs them inline against the scene's colliders and returns a completed handle.
using System;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;

namespace UnityEngine
{
    public struct RaycastCommand
    {
        public RaycastCommand(Vector3 from, Vector3 direction, QueryParameters queryParameters, float distance = float.MaxValue)
        {
            this.from = from;
            this.direction = direction;
            this.queryParameters = queryParameters;
            this.distance = distance;
            maxHits = 1;
        }

        public RaycastCommand(Vector3 from, Vector3 direction, float distance = float.MaxValue, int layerMask = Physics.DefaultRaycastLayers, int maxHits = 1)
        {
            this.from = from;
            this.direction = direction;
            this.distance = distance;
            queryParameters = new QueryParameters(layerMask);
            this.maxHits = maxHits;
        }

        public Vector3 from { get; set; }
        public Vector3 direction { get; set; }
        public float distance { get; set; }
        public QueryParameters queryParameters;
        [Obsolete] public int layerMask { get => queryParameters.layerMask; set => queryParameters.layerMask = value; }
        [Obsolete] public int maxHits { get; set; }

        public static JobHandle ScheduleBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, JobHandle dependsOn = default)
            => ScheduleBatch(commands, results, minCommandsPerJob, 1, dependsOn);

        public static JobHandle ScheduleBatch(NativeArray<RaycastCommand> commands, NativeArray<RaycastHit> results, int minCommandsPerJob, int maxHits, JobHandle dependsOn = default)
        {
            // Unlike Unity, which queues a job and returns a handle to it, this stub finishes the
            // dependency and every raycast on the calling thread, so results are filled before the
            // returned default handle comes back.
            dependsOn.Complete();
            maxHits = Math.Max(1, maxHits);
            // The batch runs against the colliders the scene holds when it is scheduled.
            var colliders = Object.LiveObjects().OfType<Collider>().ToArray();
            for (int i = 0; i < commands.Length; i++)
            {
                var c = commands[i];
                var q = c.queryParameters;
                var hits = c.direction.sqrMagnitude > 0
                    ? Physics.AllHits(colliders, new Ray(c.from, c.direction), c.distance, q.layerMask, q.hitTriggers).ToArray()
                    : Array.Empty<RaycastHit>();
                int n = q.hitMultipleFaces ? maxHits : Math.Min(maxHits, hits.Length);
                for (int k = 0; k < maxHits; k++)
                {
                    int slot = i * maxHits + k;
                    if (slot >= results.Length) break;
                    results[slot] = k < hits.Length && k < n ? hits[k] : default;
                }
            }
            return default;
        }
    }
}
