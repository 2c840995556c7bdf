/*
 * Keeps the visuals of map-placed objects at a terrain altitude, and latches that altitude once it
 * stops changing. Each frame a positioning job moves every real transform to its
 * latitude/longitude/altitude and caches its matrix. When the camera-height asset has request
 * data, a height job then reads that cached matrix, moves the matching visual transform and runs a
 * lock/unlock state machine for each element. The three native containers are parallel arrays
 * indexed alike, so adds and swap-back removals touch all three. After the job completes, lock and
 * unlock transitions are reported on the next Update to owners that implement
 * IAltitudeLockHandler.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.Jobs;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using JobIt.Runtime.Abstract;
using Microsoft.Geospatial;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Netcode.Components;
using UnityEngine;
using UnityEngine.Jobs;
using Cysharp.Threading.Tasks;
using System.Threading;
using Matrix4x4 = UnityEngine.Matrix4x4;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    public class AltLockingLateUpdateJob : LateUpdateToLateUpdateJob<AltLockingJobElement>
    {
        /// <summary>
        /// Shared by every instance. The first map found is cached, and its OnMapUpdated event sets
        /// _updateFrame, which stops the next scheduled height job from treating the map as fully
        /// loaded.
        /// </summary>
        private static AbsorberMap _renderer;
        /// <summary>
        /// Set by the map update event and cleared in ScheduleJob only after a height job has been
        /// built, so an update seen while no request data exists carries over to the next height
        /// run.
        /// </summary>
        private static bool _updateFrame;
        
        private NativeList<NativeJobDataElement> _jobDataElements;
        private TransformAccessArray _visualsTransforms;
        private TransformAccessArray _realTransforms;
        
        protected override int JobPriority => 1;

        public override bool CanRunJob => 
            !ActiveMap.IsInvalid && Renderer != null;

        /// <summary>
        /// Lazily finds the first AbsorberMap and subscribes to it once. While none is found it
        /// searches again on each access, which also keeps CanRunJob false.
        /// </summary>
        private static AbsorberMap Renderer
        {
            get
            {
                if (_renderer != null) return _renderer;
                
                _renderer = FindFirstObjectByType<AbsorberMap>();
                
                if (_renderer != null)
                {
                    _renderer.OnMapUpdated += () => _updateFrame = true;
                }
                
                return _renderer;
            }
        }

        /// <summary>
        /// The data list uses Allocator.Domain, so it lives until DisposeLogic frees it, and the
        /// transform arrays start with capacity 1000. Hooking OnJobComplete here makes
        /// ProcessSettledAltitudes run after each finished job.
        /// </summary>
        protected override void BuildNativeContainers()
        {
            _jobDataElements = new NativeList<NativeJobDataElement>(Allocator.Domain);
            _visualsTransforms = new TransformAccessArray(1000);
            _realTransforms = new TransformAccessArray(1000);
            
            OnJobComplete += ProcessSettledAltitudes;
        }

        private CancellationTokenSource _processSource = new();
        /// <summary>
        /// Cancelling the previous source before starting a new run leaves at most one pending
        /// notification pass; if the job completes twice before Update, only the latest pass
        /// reports.
        /// </summary>
        private void ProcessSettledAltitudes()
        {
            _processSource.Cancel();
            _processSource = new CancellationTokenSource();
            ProcessSettledAltitudesAsync(_processSource.Token).Forget();
        }

        /// <summary>
        /// Yields to the next Update timing before reading results, and a cancelled wait returns
        /// quietly instead of throwing. Index i of OwnerList is read against index i of
        /// _jobDataElements, so owners and job data must stay in the same order. Only elements
        /// whose LockUpdatedFrame was set by the last height job are reported, and a lock passes
        /// the estimated location.
        /// </summary>
        private async UniTaskVoid ProcessSettledAltitudesAsync(CancellationToken token)
        {
            await UniTask
                .Yield(PlayerLoopTiming.Update, token)
                .SuppressCancellationThrow();
            
            if (token.IsCancellationRequested) return;
            
            for (var i = 0; i < OwnerList.Count; i++)
            {
                if (OwnerList[i] is not IAltitudeLockHandler handler) continue;
                var data = _jobDataElements[i];
                
                if (!data.LockUpdatedFrame) continue;
                
                if (data.AltLocked)
                    handler.OnAltitudeLocked(data.EstimatedLockedLocation);
                else
                    handler.OnAltitudeUnlocked();
            }
        }

        /// <summary>
        /// Positioning runs over the real transforms first. The height job depends on its handle
        /// because it reads the BackingTransformMat that job writes into the same JobData array.
        /// Without camera request data only positioning runs, so lock states and LockUpdatedFrame
        /// flags stay as they were.
        /// </summary>
        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            var backingJob = BuildBackingJob();
            var backingJobHandle = backingJob.Schedule(_realTransforms, dependency);
            var camHeightData = ScriptableObjectSingleton<CamHeightData>.Instance;
            
            if (!camHeightData.HasRequestData) return backingJobHandle;

            
            var heightJob = BuildHeightJob();
            var altJobHandle = heightJob.Schedule(_visualsTransforms, backingJobHandle);

            // Cleared here, after GetMapDataForJob has copied it into FullyLoadedMap, so a map
            // update affects exactly one height run.
            _updateFrame = false;
            
            return altJobHandle;
        }

        /// <summary>
        /// The IsCreated checks let disposal run even if the containers were never built or were
        /// already freed.
        /// </summary>
        protected override void DisposeLogic()
        {
            if (_jobDataElements.IsCreated)
                _jobDataElements.Dispose();
            
            if (_visualsTransforms.isCreated)
                _visualsTransforms.Dispose();
            
            if (_realTransforms.isCreated)
                _realTransforms.Dispose();
        }

        private static void GetCamDataForJob(ref HeightJob job)
        {
            job.CamHeight = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData();
        }

        private static void GetMapDataForJob(ref HeightJob job)
        {
            job.MapData = ActiveMap.GetMapJobData();
            var renderer = Renderer;
            // FullyLoadedMap is false while no map exists, while the map is still loading, or in
            // the first height run after OnMapUpdated; in those cases AltLocked holds every lock
            // without re-sampling.
            job.FullyLoadedMap = renderer != null && renderer.IsMapFullyLoaded && !_updateFrame;
        }

        private HeightJob BuildHeightJob()
        {
            var job = new HeightJob
            {
                JobData = _jobDataElements.AsArray(),
            };

            GetCamDataForJob(ref job);
            GetMapDataForJob(ref job);
            
            return job;
        }
        
        private PositioningJob BuildBackingJob()
        {
            return new PositioningJob
            {
                JobData = _jobDataElements.AsArray(),
                MapData = ActiveMap.GetMapJobData()
            };
        }

        /// <summary>
        /// Appends to all three containers at the same index. A new element starts unlocked with
        /// FramesToLock -1 and an estimate equal to its location. Its matrix is taken from the real
        /// transform as it is now and is replaced by the next positioning run.
        /// </summary>
        protected override void AddJobData(AltLockingJobElement j)
        {
            _visualsTransforms.Add(j.VisualsTransform);
            _realTransforms.Add(j.RealTransform);
            
            var nativeData = new NativeJobDataElement
            {                
                AltLocked = false,
                BackingTransformMat = j.RealTransform.localToWorldMatrix,
                LocatablePosition = j.Location,
                EstimatedLockedLocation = j.Location,
                FramesToLock = -1,
            };
            
            _jobDataElements.Add(nativeData);
        }

        /// <summary>
        /// All three containers use the same swap-back removal: the last element moves into index,
        /// which keeps the parallel arrays aligned.
        /// </summary>
        protected override void RemoveJobDataAndSwapBack(int index)
        {
            
            _jobDataElements.RemoveAtSwapBack(index);
            _visualsTransforms.RemoveAtSwapBack(index);
            _realTransforms.RemoveAtSwapBack(index);
        }

        /// <summary>
        /// A location change restarts locking. The element becomes unlocked with FramesToLock -1,
        /// and if it was locked, PendingUnlock is set so the next height run raises
        /// LockUpdatedFrame and the owner hears of the unlock. The previous estimate is kept and is
        /// compared with the first new sample.
        /// </summary>
        protected override void UpdateJobData(int index, AltLockingJobElement j)
        {
            var nativeData = _jobDataElements[index];
            if (nativeData.AltLocked)
            {
                nativeData.PendingUnlock = true;
            }

            nativeData.AltLocked = false;
            nativeData.FramesToLock = -1;
            nativeData.LocatablePosition = j.Location;
            
            _jobDataElements[index] = nativeData;
        }
        
        /// <summary>
        /// Rebuilds the element from the three containers at the same index, using the stored
        /// location rather than the estimated locked one.
        /// </summary>
        protected override AltLockingJobElement ReadJobDataAtIndex(int index) => new AltLockingJobElement
        {
            RealTransform = _realTransforms[index],
            VisualsTransform = _visualsTransforms[index],
            Location = _jobDataElements[index].LocatablePosition
        };

        /// <summary>
        /// Per-element state shared by both jobs. While unlocked, FramesToLock counts consecutive
        /// stable frames, and it is -1 right after an add or update; while locked, it counts down
        /// the drifting frames left before unlock. LockUpdatedFrame marks a transition in the last
        /// height run.
        /// </summary>
        private struct NativeJobDataElement
        {
            public int FramesToLock;
            public bool AltLocked;
            public bool LockUpdatedFrame;
            public bool PendingUnlock;
            public LatLonAlt EstimatedLockedLocation;
            public LatLonAlt LocatablePosition;
            public Matrix4x4 BackingTransformMat;
        }

        /// <summary>
        /// Runs over the visual transforms in the same order as JobData. Each element is sampled
        /// while unlocked and held while locked; otherwise its count is reset.
        /// </summary>
        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct HeightJob : IJobParallelForTransform
        {
            public NativeArray<NativeJobDataElement> JobData;
            [ReadOnly] public bool FullyLoadedMap;
            [ReadOnly] public CamHeightStruct CamHeight;
            [ReadOnly] public MapJobStruct MapData;

            /// <summary>
            /// The altitude tolerance is MaxDistToLock times unityToMapScaleRatio; with a ratio of
            /// 1000, two samples must differ by less than 1 metre. Locking needs FramesToLockAlt
            /// consecutive in-tolerance samples, and unlocking needs FramesToUnlockAlt consecutive
            /// out-of-tolerance ones.
            /// </summary>
            private const int FramesToLockAlt = 5;
            private const int FramesToUnlockAlt = 15;
            private const float MaxDistToLock = 0.001f;

            public void Execute(int index, TransformAccess visualsTransform)
            {
                var data = JobData[index];
                // Reset every frame to any unlock raised by UpdateJobData, so the flag marks only
                // transitions since the last run.
                data.LockUpdatedFrame = data.PendingUnlock;
                data.PendingUnlock = false;

                if (!data.AltLocked && data.FramesToLock < FramesToLockAlt)
                {
                    NonAltLocked(visualsTransform, ref data);
                }
                else if (data.AltLocked)
                {
                    AltLocked(visualsTransform, ref data);
                }
                else if (data.FramesToLock > 0)
                {
                    data.FramesToLock = 0;
                }
                
                JobData[index] = data;
            }

            /// <summary>
            /// Derives the terrain-set position from the real transform's cached position and
            /// counts frames of agreement. Example: an in-box sample outside tolerance sets 0, five
            /// further in-tolerance samples raise the count to 1 through 5, and at 5 the element
            /// locks with a 15-frame unlock countdown.
            /// </summary>
            private void NonAltLocked(TransformAccess visualsTransform, ref NativeJobDataElement data)
            {
                // Multiplying the origin by the matrix yields its translation, which is the real
                // transform's world position as written by PositioningJob.
                var localPos = data.BackingTransformMat.MultiplyPoint3x4(Vector3.zero);
                var useInstantLocation = CamHeight.IsPositionInBox(localPos);
                
                // Inside the camera box the position is first mapped through the historical
                // surface; outside the box it is used directly.
                var historicalAltPos = useInstantLocation 
                    ? CamHeight.HistoricalWorldPositionToSurfacePosition(localPos, ref MapData) 
                    : (float3)localPos;

                
                var altSetPosition = CamHeight.HistoricalElevationToWorldElevation(historicalAltPos, ref MapData);
                var altLockedPos = MapData.TransformWorldPointToLatLonAlt(ref altSetPosition);
                
                
                // This is an infinite elevator feedback loop occuring, if we're not in the camera box we should be using our mercator position as our indicator for our height (1 frame delayed)
                if (!useInstantLocation)
                {
                    data.EstimatedLockedLocation = altLockedPos;
                    visualsTransform.position = altSetPosition;
                    return;
                }
                
                // Each sample is compared with the previous frame's estimate, so the count
                // measures consecutive frames of stable altitude, and any jump restarts it at 0.
                if (math.abs(data.EstimatedLockedLocation.AltitudeInMeters - altLockedPos.AltitudeInMeters) < MaxDistToLock * MapData.unityToMapScaleRatio)
                    data.FramesToLock++;
                else
                    data.FramesToLock = 0;

                data.EstimatedLockedLocation = altLockedPos;
                visualsTransform.position = altSetPosition;

                if (data.FramesToLock < FramesToLockAlt) return;

                data.AltLocked = true;
                data.FramesToLock = FramesToUnlockAlt;
                data.LockUpdatedFrame = true;
            }

            /// <summary>
            /// While locked, the visual is pinned to the world point of the locked estimate.
            /// Re-sampling happens only on a fully loaded map inside the camera box; otherwise, or
            /// when the new sample is within tolerance, the countdown refills to 15. Each drifting
            /// sample decrements it, so 15 consecutive drifting runs take it from 15 to 0, unlock
            /// the element and flag the transition.
            /// </summary>
            private void AltLocked(TransformAccess visualsTransform, ref NativeJobDataElement data)
            {
                visualsTransform.position = MapData.TransformLatLonAltToWorldPoint(data.EstimatedLockedLocation);
                
                
                if (!FullyLoadedMap || !CamHeight.IsPositionInBox(visualsTransform.position))
                {
                    data.FramesToLock = FramesToUnlockAlt;
                    return;
                }
                
                var computedPos = CamHeight.HistoricalWorldPositionToSurfacePosition(visualsTransform.position, ref MapData);
                var dataLatLongAlt = MapData.TransformWorldPointToLatLonAlt(ref computedPos);
                var magPrec = MaxDistToLock * MapData.unityToMapScaleRatio;

                if (math.abs(dataLatLongAlt.AltitudeInMeters - data.EstimatedLockedLocation.AltitudeInMeters) < magPrec)
                {
                    data.FramesToLock = FramesToUnlockAlt;
                    return;
                }

                data.FramesToLock--;
                if (data.FramesToLock > 0) return;

                data.AltLocked = false;
                data.LockUpdatedFrame = true;
            }
        }

        /// <summary>
        /// Moves each real transform to the world point of its LocatablePosition and stores the
        /// resulting matrix, so the height job, which only has the visual transforms, can read the
        /// real position.
        /// </summary>
        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct PositioningJob : IJobParallelForTransform
        {
            public NativeArray<NativeJobDataElement> JobData;
            [ReadOnly] public MapJobStruct MapData;

            public void Execute(int index, TransformAccess transformAccess)
            {
                var data = JobData[index];
                transformAccess.position = MapData.TransformLatLonAltToWorldPoint(data.LocatablePosition);
                data.BackingTransformMat = transformAccess.localToWorldMatrix;
                JobData[index] = data;
            }
        }
    }
}
