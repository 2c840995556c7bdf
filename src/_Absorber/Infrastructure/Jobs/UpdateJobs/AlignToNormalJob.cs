/*
 * Turns each registered transform so its up follows the map surface normal beneath it and its
 * facing follows a second, separate forward transform, easing the rotation with a spring each
 * frame. All per-element data lives in parallel native containers that share one index, so adding,
 * removing and updating must touch every one of them together. Scheduling chains two Burst jobs:
 * the first reads every forward transform and writes a world forward vector into a shared list,
 * and the second, which depends on the first, reads those vectors to build a target rotation and
 * smooth each target transform toward it.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Maps;
using _Absorber.Core.Maps.Jobs;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Maps.ActiveMap;
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    public class AlignToNormalJob : UpdateToUpdateJob<AlignToNormalJobElement>
    {
        private TransformAccessArray _transformArr;
        private TransformAccessArray _forwardArr;
        /// <summary>
        /// Written by LoadForwardVectors and read by AlignToNormal in the same frame; the job
        /// dependency makes the write finish before the read.
        /// </summary>
        private NativeList<Vector3> _forwardVectors;
        private NativeList<Quaternion> _forwardOffsets;
        private NativeList<AlignToNormalJobData> _dataList;
        /// <summary>
        /// Per-element spring state for SmoothDamp, kept across frames; a new element starts at
        /// identity.
        /// </summary>
        private NativeList<Quaternion> _velocities;
        /// <summary>
        /// Output of AlignToNormal; a slot keeps its last value on any frame where that element is
        /// skipped.
        /// </summary>
        private NativeList<Vector3> _normals;
        private NativeList<Quaternion> _targetRotations;
        private float _deltaTime;
        protected override int JobPriority => -10;
        /// <summary>
        /// ScheduleJob reads ActiveMap.Current, so the job is held back while the map is invalid.
        /// </summary>
        public override bool CanRunJob => ActiveMap.IsInvalid == false;
        
        protected override void BuildNativeContainers()
        {
            _transformArr = new TransformAccessArray(1000);
            _forwardArr = new TransformAccessArray(1000);
            _forwardOffsets = new NativeList<Quaternion>(Allocator.Persistent);
            _forwardVectors = new NativeList<Vector3>(Allocator.Persistent);
            _dataList = new NativeList<AlignToNormalJobData>(Allocator.Persistent);
            _velocities = new NativeList<Quaternion>(Allocator.Persistent);
            _normals = new NativeList<Vector3>(Allocator.Persistent);
            _targetRotations = new NativeList<Quaternion>(Allocator.Persistent);
        }

        //Cache deltaTime here since we enter the job on Update and it won't be available in Burst code.
        public void Update()
        {
            _deltaTime = Time.deltaTime;
        }

        protected override void DisposeLogic()
        {
            if (_transformArr.isCreated)
                _transformArr.Dispose();
            if(_forwardArr.isCreated)
                _forwardArr.Dispose();
            if(_forwardVectors.IsCreated)
                _forwardVectors.Dispose();
            if(_dataList.IsCreated)
                _dataList.Dispose();
            if (_velocities.IsCreated)
                _velocities.Dispose();
            if(_normals.IsCreated)
                _normals.Dispose();
            if(_targetRotations.IsCreated) 
                _targetRotations.Dispose();
            if(_forwardOffsets.IsCreated) 
                _forwardOffsets.Dispose();
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = new())
        {
            // Dedicated servers and headless runs schedule nothing and pass the incoming
            // dependency through unchanged, leaving every transform as it is.
            if (PlatformUtils.IsDedicatedServer || PlatformUtils.IsRunningHeadless)
                return dependency;
            
            var loadForward = new LoadForwardVectors()
            {
                forwards = _forwardVectors.AsArray(),
                offsetRotations = _forwardOffsets.AsArray(),
            };
            
            var job = new AlignToNormal()
            {
                forwards = _forwardVectors.AsArray(),
                normals = _normals.AsArray(),
                velocities = _velocities.AsArray(),
                targetRotations = _targetRotations.AsArray(),
                staticData = _dataList.AsArray(),
                deltaTime = _deltaTime,
                up = ActiveMap.Current.transform.up,
            };
            
            GetCamDataForJob(ref job);

            // Forward transforms are only read, so they are scheduled read-only in batches of 32;
            // the returned handle becomes the dependency of the align job.
            var loadForwardJob = loadForward.ScheduleReadOnly(_forwardArr, 32, dependency);
            return job.Schedule(_transformArr, loadForwardJob);
        }

        private void GetCamDataForJob(ref AlignToNormal job)
        {
            job.camHeight = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData();
            job.mapData = ActiveMap.GetMapJobData();
        }

        /// <summary>
        /// Appends one slot to every container so the indices stay aligned; derived values start at
        /// defaults (up normal, identity velocity and target, world forward) until the jobs
        /// overwrite them.
        /// </summary>
        protected override void AddJobData(AlignToNormalJobElement data)
        {
            _transformArr.Add(data.target);
            _forwardArr.Add(data.forward);
            _dataList.Add(data.staticData);
            _normals.Add(Vector3.up);
            _velocities.Add(Quaternion.identity);
            _targetRotations.Add(Quaternion.identity);
            _forwardVectors.Add(Vector3.forward);
            _forwardOffsets.Add(data.offsetRotation);
        }

        /// <summary>
        /// Every container must swap back the same index; skipping one would pair a transform with
        /// another element's data.
        /// </summary>
        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _transformArr.RemoveAtSwapBack(index);
            _forwardArr.RemoveAtSwapBack(index);
            _dataList.RemoveAtSwapBack(index);
            _normals.RemoveAtSwapBack(index);
            _velocities.RemoveAtSwapBack(index);
            _targetRotations.RemoveAtSwapBack(index);
            _forwardVectors.RemoveAtSwapBack(index);
            _forwardOffsets.RemoveAtSwapBack(index);
        }

        protected override void UpdateJobData(int index, AlignToNormalJobElement data)
        {
            // Appending and then removing at index with swap-back moves the new transform into
            // that slot and keeps the count: with [a,b,c] and index 1 given d, the array becomes
            // [a,b,c,d] and then [a,d,c].
            _transformArr.Add(data.target);
            _transformArr.RemoveAtSwapBack(index);
            _forwardArr.Add(data.forward);
            _forwardArr.RemoveAtSwapBack(index);
            // The spring velocity, normal and forward already in this slot are kept, so the
            // rotation eases on from its current state.
            _dataList[index] = data.staticData;
            _forwardOffsets[index] = data.offsetRotation;
        }

        protected override AlignToNormalJobElement ReadJobDataAtIndex(int index)
        {
            return new AlignToNormalJobElement()
            {
                forward = _forwardArr[index],
                target = _transformArr[index],
                staticData = _dataList[index],
                offsetRotation = _forwardOffsets[index]
            };
        }
        
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct LoadForwardVectors : IJobParallelForTransform
        {
            private static readonly Vector3 F = Vector3.forward; 
            [WriteOnly] public NativeArray<Vector3> forwards;
            [ReadOnly] public NativeArray<Quaternion> offsetRotations;

            public void Execute(int index, TransformAccess transform)
            {
                if (transform.isValid == false)
                {
                    forwards[index] = Vector3.forward; //If the transform isn't valid, we default to world forward.
                    return;
                }

                // World forward is the transform rotation, then the per-element offset, applied to
                // Vector3.forward; an identity offset yields the transform's own forward.
                forwards[index] = transform.rotation * offsetRotations[index] * F;
            }
        }

        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct AlignToNormal : IJobParallelForTransform
        {
            public NativeArray<Vector3> normals;
            public NativeArray<Quaternion> velocities;
            public NativeArray<Quaternion> targetRotations;

            [ReadOnly] public NativeArray<Vector3> forwards;
            [ReadOnly] public NativeArray<AlignToNormalJobData> staticData;
            [ReadOnly] public float deltaTime;
            [ReadOnly] public Vector3 up;
            
            [ReadOnly] public CamHeightStruct camHeight;
            [ReadOnly] public MapJobStruct mapData;

            
            public void Execute(int index, TransformAccess transform)
            {

                // Elements that are invalid or outside the camera height box are skipped entirely,
                // so their rotation and spring velocity stay as they were.
                if (!transform.isValid || !camHeight.IsPositionInBox(transform.position))
                    return;
            
                //We are getting a normal here relative to our current height above the map on the camera.
                normals[index] = camHeight.HistoricalWorldPosToNormal(transform.position, ref mapData);
            
                //Bootleg height above the map.
                //When we are higher up we want to start lost builders at the up normal, but still slowly transition
                //when we are closer to the map.
            
                var heightAboveMap = transform.position.y - camHeight.HistoricalWorldPositionToSurfacePosition(transform.position, ref mapData).y;

                // Example: a position at y 50 over a surface at y 20 gives a height of 30; with
                // disableHeightAboveMap 25 the map up is used, with 40 the sampled normal is used.
                Vector3 normal = heightAboveMap > staticData[index].disableHeightAboveMap ? up : normals[index];
            
                //Projecting our forward flattened along our collider normal.
                var flattenedForward = Vector3.ProjectOnPlane(forwards[index], normal).normalized;
            
                //Getting the rotation of the quaternion we want based on the forward and normal here.
                targetRotations[index] = Quaternion.LookRotation(flattenedForward, normal);
                
                //Do a spring smoothing of the rotation of our target object with the speed of this job.

                var vel = velocities[index];
                // SmoothDamp gets deltaTime times speedFactor as its third argument, for example
                // 0.016 × 10 = 0.16, and no speed cap; vel is a local copy, so the updated spring
                // state must be written back on the next line.
                transform.rotation = transform.rotation.SmoothDamp(targetRotations[index], ref vel, deltaTime * staticData[index].speedFactor, float.PositiveInfinity, deltaTime);
                velocities[index] = vel;
            }
        }
    }
}
