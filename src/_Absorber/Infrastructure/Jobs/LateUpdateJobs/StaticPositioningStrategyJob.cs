/*
 * Places each backing transform at the world point of its stored latitude/longitude/altitude on
 * every late update, using the active map's job data. Unlike StaticAboveGroundJob, it makes no
 * height adjustment and writes the converted point as is. Entries live in two parallel arrays, one
 * transform and one location per index, which add, update and removal change together.
 */
using _Absorber.Core.Jobs.Structs;
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;
using _Absorber.Infrastructure.Maps.ActiveMap;
using ActiveMap = _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Core.Maps.Jobs;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    public class StaticPositioningStrategyJob : LateUpdateToLateUpdateJob<StaticPositioningJobElement>
    {
        private TransformAccessArray _backingTransform;
        private NativeList<Microsoft.Geospatial.LatLonAlt> _locations;

        /// <summary>
        /// Uses the same -101 priority value as StaticAboveGroundJob.
        /// </summary>
        protected override int JobPriority => -101;
        public override bool CanRunJob => !ActiveMap.ActiveMap.IsInvalid;

        protected override void BuildNativeContainers()
        {
            _locations = new NativeList<Microsoft.Geospatial.LatLonAlt>(Allocator.Persistent);
            _backingTransform = new TransformAccessArray(1000);
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            return BuildJob().Schedule(_backingTransform, dependency);
        }

        protected override void DisposeLogic()
        {
            if (_backingTransform.isCreated)
            {
                _backingTransform.Dispose();
            }

            if (_locations.IsCreated)
            {
                _locations.Dispose();
            }
        }

        /// <summary>
        /// The map data and locations are copied into the job only when a current map exists.
        /// </summary>
        private PositioningJob BuildJob()
        {
            var job = new PositioningJob();
            if (ActiveMap.ActiveMap.Current == null)
            {
                return job;
            }

            job.mapData = ActiveMap.ActiveMap.GetMapJobData();
            job.Locations = _locations.AsArray();
            return job;
        }

        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct PositioningJob : IJobParallelForTransform
        {
            [ReadOnly] public NativeArray<Microsoft.Geospatial.LatLonAlt> Locations;
            [ReadOnly] public MapJobStruct mapData;

            public void Execute(int index, TransformAccess transformAccess)
            {
                // Invalid transforms are skipped and keep whatever position they last had.
                if (!transformAccess.isValid)
                {
                    return;
                }
                // Locations are never written back, so each frame the transform returns to the
                // same geographic spot, even if something moved it in between.
                transformAccess.position = mapData.TransformLatLonAltToWorldPoint(Locations[index]);
            }
        }

        protected override void AddJobData(StaticPositioningJobElement j)
        {
            _backingTransform.Add(j.Backing);
            _locations.Add(ref j.Location);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _backingTransform.RemoveAtSwapBack(index);
            _locations.RemoveAtSwapBack(index);
        }

        protected override void UpdateJobData(int index, StaticPositioningJobElement data)
        {
            // Uses the same append-then-swap-back replacement as StaticAboveGroundJob, which
            // leaves the appended entry at the index. Example: [a, b] updated at index 1 with n
            // becomes [a, b, n], then [a, n].
            AddJobData(data);
            RemoveJobDataAndSwapBack(index);
        }

        protected override StaticPositioningJobElement ReadJobDataAtIndex(int index)
        {
            var data = new StaticPositioningJobElement
            {
                Backing = _backingTransform[index],
                Location = _locations[index]
            };

            return data;
        }
    }
}
