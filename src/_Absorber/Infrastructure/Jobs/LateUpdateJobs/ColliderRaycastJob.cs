/*
 * Snaps target transforms down onto colliders in the FrustrumProjection layer. ScheduleJob builds
 * a chain of steps. One job writes a downward ray for each target inside the camera-height box,
 * Unity batches the raycasts, a second job copies hit points and drops misses, and a third writes
 * the hit points back to the transforms. The temporary arrays are disposed when the chain
 * finishes. Targets outside the box, targets with invalid transforms and targets with no hit keep
 * their current position.
 */
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    [AbsLog("")]
    public class ColliderRaycastJob : LateUpdateToLateUpdateJob<ColliderRaycastJobElement>
    {
        private TransformAccessArray _nativeTransforms;
        private QueryParameters _parameters;

        /// <summary>
        /// Built once in Start and copied into each BuildRaycastJob. The query covers only the
        /// FrustrumProjection layer, includes trigger colliders, and counts one face per collider
        /// with no backfaces.
        /// </summary>
        private void Start()
        {
            _parameters = new QueryParameters
            {
                layerMask = LayerMask.GetMask("FrustrumProjection"),
                hitMultipleFaces = false,
                hitTriggers = QueryTriggerInteraction.Collide,
                hitBackfaces = false,
            };
        }

        protected override void BuildNativeContainers()
        {
            // Starts with room for 10 targets.
            _nativeTransforms = new TransformAccessArray(10);
        }

        protected override void AddJobData(ColliderRaycastJobElement data)
        {
            _nativeTransforms.Add(data.Target);
        }

        protected override ColliderRaycastJobElement ReadJobDataAtIndex(int index) => new ColliderRaycastJobElement
        {
            Target = _nativeTransforms[index]
        };

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _nativeTransforms.RemoveAtSwapBack(index);
        }

        /// <summary>
        /// With no targets, the incoming handle is returned unchanged and no zero-length TempJob
        /// arrays are allocated. Map up falls back to world up until the active map is loaded. All
        /// four arrays are sized to the target count, so index i refers to the same target in every
        /// job of the chain.
        /// </summary>
        protected override JobHandle ScheduleJob(JobHandle dependsOn = default)
        {
            if (_nativeTransforms.length == 0)
                return dependsOn;
            
            var scaleDown = ActiveMap.IsValidAndLoaded ? ActiveMap.Current.transform.up : Vector3.up;
            var camHeightData = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData();
            
            var rayCommands = new NativeArray<RaycastCommand>(_nativeTransforms.length, Allocator.TempJob);
            var isValid = new NativeArray<bool>(_nativeTransforms.length, Allocator.TempJob);
            var outLocations = new NativeArray<Vector3>(_nativeTransforms.length, Allocator.TempJob);
            var outRayHits = new NativeArray<RaycastHit>(_nativeTransforms.length, Allocator.TempJob);

            var createRaycastJob = new BuildRaycastJob
            {
                QueryParams = _parameters,
                CamHeight = camHeightData,
                MapUp = scaleDown,
                Commands = rayCommands,
                ValidCommands = isValid,
            };
            
            var loadHits = new LoadHitsJob
            {
                IsValid = isValid,
                Locations = outLocations,
                RaycastHits = outRayHits
            };
            
            var raycastJob = new RaycastJob
            {
                IsValid = isValid,
                RaycastHits = outLocations
            };
            
            var rayCommandJobHandle = createRaycastJob.ScheduleReadOnly(_nativeTransforms, 32, dependsOn);
            // One hit per command and at least one command per batch, so outRayHits[i] is the
            // result for target i.
            rayCommandJobHandle = RaycastCommand.ScheduleBatch(rayCommands, outRayHits, 1, 1, rayCommandJobHandle);
            rayCommandJobHandle = loadHits.Schedule(_nativeTransforms.length, 32, rayCommandJobHandle);
            rayCommandJobHandle = raycastJob.Schedule(_nativeTransforms, rayCommandJobHandle);
            // Disposals are chained after the transform write, so every job has finished with the
            // arrays before they are freed, and completing the returned handle covers them.
            rayCommandJobHandle = rayCommands.Dispose(rayCommandJobHandle);
            rayCommandJobHandle = isValid.Dispose(rayCommandJobHandle);
            rayCommandJobHandle = outLocations.Dispose(rayCommandJobHandle);
            rayCommandJobHandle = outRayHits.Dispose(rayCommandJobHandle);

            return rayCommandJobHandle;
        }
        
        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct BuildRaycastJob : IJobParallelForTransform
        {
            [ReadOnly] public CamHeightStruct CamHeight;
            [ReadOnly] public Vector3 MapUp;
            
            [WriteOnly] public NativeArray<RaycastCommand> Commands;
            [WriteOnly] public NativeArray<bool> ValidCommands;
            
            public QueryParameters QueryParams;
            
            /// <summary>
            /// Invalid transforms and positions outside the camera-height box get a default command
            /// and a false flag, which later jobs use to skip them. Otherwise the ray starts 100
            /// units above the target along the map's up vector and points straight down that
            /// vector.
            /// </summary>
            public void Execute(int i, TransformAccess transform)
            {
                if (!transform.isValid || !CamHeight.IsPositionInBox(transform.position))
                {
                    ValidCommands[i] = false;
                    Commands[i] = default;
                    return;
                }
                
                Commands[i] = new RaycastCommand(transform.position + MapUp * 100f, -1 * MapUp, QueryParams);
                ValidCommands[i] = true;
            }
        }
        
        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct LoadHitsJob : IJobParallelFor
        {
            [ReadOnly] public NativeArray<RaycastHit> RaycastHits;
            [WriteOnly] public NativeArray<Vector3> Locations;
            public NativeArray<bool> IsValid;
            
            /// <summary>
            /// Copies each valid hit point into Locations. Indices that stay invalid leave
            /// Locations untouched, and RaycastJob never reads them.
            /// </summary>
            public void Execute(int index)
            {
                if (!IsValid[index]) return;
                var hit = RaycastHits[index];
                // A valid ray that hits nothing yields a zero point; it is marked invalid, so the
                // target keeps its position.
                if (hit.colliderInstanceID == 0)
                {
                    IsValid[index] = false;
                    return;
                }
                Locations[index] = hit.point;
            }
        }
        
        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct RaycastJob : IJobParallelForTransform
        {
            [ReadOnly] public NativeArray<Vector3> RaycastHits;
            [ReadOnly] public NativeArray<bool> IsValid;

            /// <summary>
            /// Moves a target onto its hit point only when its flag survived both the box test and
            /// the hit test.
            /// </summary>
            public void Execute(int index, TransformAccess transform)
            {
                if (!IsValid[index]) return;

                transform.position = RaycastHits[index];
            }
        }
        
        /// <summary>
        /// The logger is created on first use.
        /// </summary>
        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ColliderRaycastJob>());

        private static ILogger Logger => _loggerLazy.Value;
        
        /// <summary>
        /// SubsystemRegistration runs when play starts, before the scene loads. Replacing the Lazy
        /// there drops a logger cached in an earlier play session if static state survived between
        /// sessions; if none was created, the existing Lazy is kept.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (!_loggerLazy.IsValueCreated) return;
            _loggerLazy = new(() => ZLog.GetLogger<ColliderRaycastJob>());
        }
    }
}
