/*
 * Sets the local scale of registered transforms to a stored per-element vector divided by a factor
 * taken from the location map service. Elements sit at matching indices in one
 * TransformAccessArray and one NativeList. The job runs only while the service instance exists and
 * the active map is valid and loaded.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.ActiveMap;
using JobIt.Runtime;
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    public class ScaleToRealWorldLateUpdateJob : LateUpdateToLateUpdateJob<ScaleToRealWorldJobElement>
    {
        private TransformAccessArray _transformArr;
        private NativeList<Vector3> _offsetList;

        /// <summary>
        /// Both conditions must hold; ScheduleJob reads the service instance without a null check
        /// of its own.
        /// </summary>
        public override bool CanRunJob =>
            MonoBehaviourSingleton<LocationMapService>.Instance != null
            && ActiveMap.IsValidAndLoaded;


        protected override void BuildNativeContainers()
        {
            _transformArr = new TransformAccessArray(1_000);
            _offsetList = new NativeList<Vector3>(Allocator.Persistent);
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            // scaleFactor is whatever UnityMetersToRealWorldMeters returns for 1, read on the main
            // thread at scheduling and shared by every element.
            var job = new ScaleToRealWorldJob
            {
                offsets = _offsetList,
                scaleFactor = MonoBehaviourSingleton<LocationMapService>.Instance.UnityMetersToRealWorldMeters(1)
            };
            var handle = job.Schedule(_transformArr, dependency);

            return handle;
        }

        protected override void DisposeLogic()
        {
            if (_transformArr.isCreated)
                _transformArr.Dispose();

            if (_offsetList.IsCreated)
                _offsetList.Dispose();
        }

        protected override void AddJobData(ScaleToRealWorldJobElement e)
        {
            _offsetList.Add(ref e.offset);
            _transformArr.Add(e.t);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _offsetList.RemoveAtSwapBack(index);
            _transformArr.RemoveAtSwapBack(index);
        }

        /// <summary>
        /// Overwrites the vector in place and replaces the transform by appending it and
        /// swap-removing index, which moves the new last entry into that slot.
        /// </summary>
        protected override void UpdateJobData(int index, ScaleToRealWorldJobElement e)
        {
            _offsetList[index] = e.offset;
            _transformArr.Add(e.t);
            _transformArr.RemoveAtSwapBack(index);
        }

        protected override ScaleToRealWorldJobElement ReadJobDataAtIndex(int index)
        {
            return new ScaleToRealWorldJobElement
            {
                offset = _offsetList[index],
                t = _transformArr[index]
            };
        }


        [BurstCompile]
        struct ScaleToRealWorldJob : IJobParallelForTransform
        {
            [ReadOnly] public NativeList<Vector3> offsets;
            [ReadOnly] public float scaleFactor;

            public void Execute(int index, TransformAccess transform)
            {
                if (!transform.isValid)
                {
                    return;
                }

                // For example, a stored vector (2,2,2) with scaleFactor 4 gives a local scale of
                // (0.5,0.5,0.5), so a larger factor makes the object smaller.
                transform.localScale = offsets[index] / scaleFactor;
            }
        }
    }
}
