/*
 * Each frame, positions for tracked transforms are gathered on the main thread from each element's
 * positioning strategy, chosen by its LocationAuthority, and a Burst transform job then writes
 * them. Four collections share one index per element: the managed _activeJobs list,
 * _transformSlices, _isValid and _locationSlices. Add, remove and update change all of them at the
 * same index so they stay aligned. ScheduleJob fills _isValid and _locationSlices for every index
 * before scheduling the job that reads them.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.MapLocatables.Strategy.Abstract;
using JobIt.Runtime.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    /// <summary>
    /// Moves each element's authTarget to a position chosen by its LocationAuthority. In Target
    /// mode the flow reverses: the strategy is fed the target's position and the transform is left
    /// alone.
    /// </summary>
    [AbsLog("")]
    public class LocationMapServiceJob : LateUpdateToLateUpdateJob<LocationMapServiceJob.LocationMapJobElement>
    {
        /// <summary>
        /// Equality compares only owner, so other fields may differ between elements treated as
        /// equal.
        /// </summary>
        public struct LocationMapJobElement : IEquatable<LocationMapJobElement>
        {
            public Component owner;
            public IPositioningStrategy posStrat;
            /// <summary>
            /// Transform written by the job in most modes. In Target mode it is only read, as the
            /// source fed to the strategy.
            /// </summary>
            public Transform authTarget;
            public LocationAuthority authority;
            
            public bool Equals(LocationMapJobElement other)
            {
                return owner == other.owner;
            }
        }
        
        /// <summary>
        /// Managed copy of each element, kept because strategies and components cannot be passed
        /// into a Burst job.
        /// </summary>
        private List<LocationMapJobElement> _activeJobs = new List<LocationMapJobElement>();
        
        private TransformAccessArray _transformSlices;
        
        /// <summary>
        /// Per-index gate. False means the job leaves that transform untouched this frame.
        /// </summary>
        private NativeList<bool> _isValid;
        /// <summary>
        /// World position computed this frame for each index. It is read only where the matching
        /// _isValid entry is true.
        /// </summary>
        private NativeList<Vector3> _locationSlices;
        
        protected override int JobPriority => 100;

        protected override void BuildNativeContainers()
        {
            _transformSlices = new TransformAccessArray(1000);
            _isValid = new NativeList<bool>(Allocator.Persistent);
            _locationSlices = new NativeList<Vector3>(Allocator.Persistent);
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            // Managed gathering runs on the main thread. Only the final transform writes run in
            // the job.
            for (var i = 0; i < _activeJobs.Count; i++)
            {
                var element = _activeJobs[i];
                
                // A missing or uninitialised strategy skips this element for the frame without
                // affecting the others.
                if (element.posStrat == null || !element.posStrat.IsInitialized)
                {
                    _isValid[i] = false;
                    continue;
                }
                
                Vector3 location;
                switch (element.authority)
                {
                    case LocationAuthority.Target:
                        // Marked invalid so the job never overwrites a transform that drives its
                        // strategy.
                        _isValid[i] = false;
                        
                        // A destroyed or missing target is skipped, so the strategy keeps its
                        // previous input.
                        if (element.authTarget != null)
                            element.posStrat.UpdateStrategy(element.authTarget.position);
                        
                        continue;
                    // Self takes the strategy's own world-space location.
                    case LocationAuthority.Self:
                        location = element.posStrat.GetLocationWorld();
                        break;
                    // Rigidbody copies the current position of the strategy's surface backing
                    // transform.
                    case LocationAuthority.Rigidbody:
                        location = element.posStrat.GetSurfaceBackingTransform().position;
                        break;
                    // CoordinateField converts the strategy's map location to world space through
                    // the LocationMapService singleton.
                    case LocationAuthority.CoordinateField:
                        location = MonoBehaviourSingleton<LocationMapService>.Instance.MapToWorldPosition(element.posStrat.GetLocation());
                        break;
                    // Any other authority value is treated as invalid and the transform is left as
                    // it is.
                    default:
                        _isValid[i] = false;
                        continue;
                }
                
                _locationSlices[i] = location;
                _isValid[i] = true;
            }
            
            // AsArray gives views onto the lists' storage rather than copies, and the job reads
            // them when it runs.
            var positioningJob = new LocationServiceJob
            {
                posStrats = _locationSlices.AsArray(),
                isValid = _isValid.AsArray()
            };
            
            return positioningJob.Schedule(_transformSlices, dependency);
        }
        
        /// <summary>
        /// Unlike the altitude job, this needs only a valid active map and no renderer.
        /// </summary>
        public override bool CanRunJob => !Maps.ActiveMap.ActiveMap.IsInvalid;

        protected override void DisposeLogic()
        {
            _activeJobs.Clear();
            
            if (_transformSlices.isCreated)
                _transformSlices.Dispose();
            
            if (_locationSlices.IsCreated)
                _locationSlices.Dispose();
            
            if (_isValid.IsCreated)
                _isValid.Dispose();
        }

        
        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct LocationServiceJob : IJobParallelForTransform
        {
            [ReadOnly] public NativeArray<Vector3> posStrats;
            [ReadOnly] public NativeArray<bool> isValid;
            
            public void Execute(int v, TransformAccess transform)
            {
                // Skipped slots keep whatever position the transform already has.
                if (!isValid[v]) return;
                
                transform.position = posStrats[v];
            }
        }

        /// <summary>
        /// A new element starts invalid with a zero location, so nothing moves it until the next
        /// ScheduleJob fills its slot.
        /// </summary>
        protected override void AddJobData(LocationMapJobElement jobData)
        {
            _activeJobs.Add(jobData);
            _transformSlices.Add(jobData.authTarget);
            _isValid.Add(false);
            _locationSlices.Add(Vector3.zero);
        }

        /// <summary>
        /// The same index is removed from all four collections, so the last element moves into the
        /// same slot in each of them.
        /// </summary>
        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _activeJobs.RemoveAtSwapBack(index);
            _transformSlices.RemoveAtSwapBack(index);
            _isValid.RemoveAtSwapBack(index);
            _locationSlices.RemoveAtSwapBack(index);
        }

        /// <summary>
        /// Example: with 3 elements and index 1, Add makes the new transform entry 3 and
        /// RemoveAtSwapBack(1) moves it into slot 1, leaving 3 entries.
        /// </summary>
        protected override void UpdateJobData(int index, LocationMapJobElement jobData)
        {
            _activeJobs[index] = jobData;
            // Replaces the transform at index by appending then swap-removing, which moves the new
            // one into the slot. The other arrays keep their order.
            _transformSlices.Add(jobData.authTarget);
            _transformSlices.RemoveAtSwapBack(index);
            // The cached location stays stale until the next ScheduleJob, which recomputes both
            // values for every index.
            _isValid[index] = false;
        }

        protected override LocationMapJobElement ReadJobDataAtIndex(int index) => _activeJobs[index];
        
        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<LocationMapServiceJob>());

        private static ILogger Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Rebuilds the logger only if one was created, so a reload with domain reload disabled
            // drops a stale instance.
            if (!_loggerLazy.IsValueCreated) return;
            _loggerLazy = new(() => ZLog.GetLogger<LocationMapServiceJob>());
        }
    }
}
