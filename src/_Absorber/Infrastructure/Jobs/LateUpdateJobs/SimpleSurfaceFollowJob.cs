/*
 * Moves registered transforms each late update to positions computed from camera height data and
 * the active map's job data. The only container is a TransformAccessArray with one entry per
 * element. The job runs only while CamHeightData has request data. HeightJob skips transforms
 * outside CamHeight's box and replaces the position of the rest with the result of two conversions
 * through the map data.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps.Jobs;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    public class SimpleSurfaceFollowJob : JobIt.Runtime.Abstract.LateUpdateToLateUpdateJob<SurfaceFollowJobElement>
    {
        private TransformAccessArray _nativeTransforms;

        private JobHandle _handle;
        protected override int JobPriority => -500;

        public override bool CanRunJob => CamHeightData.Instance.HasRequestData;


        protected override void BuildNativeContainers()
        {
            _nativeTransforms =
                new TransformAccessArray(1_000);
        }

        protected override void DisposeLogic()
        {
            _handle.Complete();

            if (_nativeTransforms.isCreated)
                _nativeTransforms.Dispose();
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            // Both inputs are taken from their sources on the main thread at scheduling and copied
            // into the job struct.
            var job = new HeightJob
            {
                CamHeight = CamHeightData.Instance.GetJobData(),
                MapData = ActiveMap.GetMapJobData()
            };
            return job.Schedule(_nativeTransforms);
        }


        protected override void AddJobData(SurfaceFollowJobElement e)
        {
            _nativeTransforms.Add(e.target);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _nativeTransforms.RemoveAtSwapBack(index);
        }

        /// <summary>
        /// Replaces the transform at index by appending the new one and swap-removing index, which
        /// moves it into that slot.
        /// </summary>
        protected override void UpdateJobData(int index, SurfaceFollowJobElement e)
        {
            _nativeTransforms.Add(e.target);
            _nativeTransforms.RemoveAtSwapBack(index);
        }

        protected override SurfaceFollowJobElement ReadJobDataAtIndex(int index)
        {
            return new SurfaceFollowJobElement
            {
                target = _nativeTransforms[index],
            };
        }

        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct HeightJob : IJobParallelForTransform
        {
            [ReadOnly] public CamHeightStruct CamHeight;
            [ReadOnly] public MapJobStruct MapData;

            public void Execute(int index, TransformAccess transform)
            {
                if (!transform.isValid)
                {
                    return;
                }

                // Transforms outside the box that CamHeight covers keep their current position.
                if (!CamHeight.IsPositionInBox(transform.position))
                {
                    return;
                }

                // One CamHeight conversion turns the position into a surface position, the other
                // turns that into a world position, both using the same map data, and the result
                // becomes the new position.
                var surfacePosHist = CamHeight.HistoricalWorldPositionToSurfacePosition(transform.position, ref MapData);
                transform.position = CamHeight.HistoricalElevationToWorldElevation(surfacePosHist, ref MapData);
            }
        }
    }
}
