/*
 * Rotates registered transforms to face a camera under per-element pivot constraints, and skips
 * elements flagged to ignore intercept renders when the component is in that mode. Update
 * schedules the work and LateUpdate ends it. Each frame a read-only parallel job computes one
 * rotation per transform into a temporary array, then a second job writes those rotations to the
 * transforms, and the array is freed when the write job completes. Transforms, pivots and ignore
 * flags share one index across three containers.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    /// <summary>
    /// A negative order makes this component's callbacks run before default-order scripts, so the
    /// jobs are started early in the frame.
    /// </summary>
    [DefaultExecutionOrder(-1000)]
    public class BillboardUpdateJob : UpdateJob<BillboardElement>
    {
        /// <summary>
        /// Overwritten with the main camera's transform when the containers are built, so a value
        /// set beforehand does not survive.
        /// </summary>
        public Transform billboardTarget;
        /// <summary>
        /// When false, pivots are ignored except Y, and every other element copies the camera's
        /// facing instead of pointing at its position.
        /// </summary>
        public bool useConstraints = true;
        public bool isInterceptRender;

        private TransformAccessArray _transformArr;
        private NativeList<PivotAxis> _pivots;
        private NativeList<bool> _ignoreList;
        
        protected override int JobPriority => 10001;
        
        
        
        protected override void BuildNativeContainers()
        {
            _transformArr = new TransformAccessArray(500);
            // Domain allocation lasts until the scripting domain unloads; DisposeLogic still frees
            // it explicitly.
            _pivots = new NativeList<PivotAxis>(Allocator.Domain);
            _ignoreList = new NativeList<bool>(Allocator.Domain);
            
            billboardTarget = UnityEngine.Camera.main.transform;
        }

        public void Update() =>
            StartJob();

        public void LateUpdate() =>
            EndJob();

        protected override void DisposeLogic()
        {
            if (_transformArr.isCreated)
                _transformArr.Dispose();
            if (_pivots.IsCreated)
                _pivots.Dispose();
            if(_ignoreList.IsCreated)
                _ignoreList.Dispose();
        }
        
        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            // Uninitialized memory is acceptable because the write job skips exactly the indices
            // the read job skips, and every other index is filled by the read job first.
            var pivots = new NativeArray<Quaternion>(_pivots.Length, Allocator.TempJob, NativeArrayOptions.UninitializedMemory);
            
            var readJob = new BillboardJob
            {
                CamPos = billboardTarget.position,
                CamUp = billboardTarget.up,
                CamBack = -billboardTarget.forward,
                Pivots = _pivots.AsArray(),
                UseConstraints = useConstraints,
                RotationsToSet = pivots,
                IgnoreList = _ignoreList.AsArray(),
                IsInterceptRender = isInterceptRender
            };
            
            var writeJob = new SetTransforms
            {
                Rotations = pivots,
                IgnoreList = _ignoreList.AsArray(),
                IsInterceptRender = isInterceptRender
            };
            
            var handle = readJob.ScheduleReadOnly(_transformArr, 64, dependency);
            
            return writeJob.Schedule(_transformArr, handle);
        }

        protected override void CompleteJob() { }

        // COLLECTION OPERATIONS
        protected override void AddJobData(BillboardElement e)
        {
            _pivots.Add(e.Axis);
            _transformArr.Add(e.Target);
            _ignoreList.Add(e.IgnoreInterceptRenders);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _pivots.RemoveAtSwapBack(index);
            _transformArr.RemoveAtSwapBack(index);
            _ignoreList.RemoveAtSwapBack(index);
            
        }

        protected override void UpdateJobData(int index, BillboardElement data)
        {
            _pivots[index] = data.Axis;
            // Same append then swap-back replacement as for transforms: the new value lands in
            // slot index and the count is unchanged.
            _transformArr.Add(data.Target);
            _transformArr.RemoveAtSwapBack(index);
            _ignoreList.Add(data.IgnoreInterceptRenders);
            _ignoreList.RemoveAtSwapBack(index);
            
        }
        
        protected override BillboardElement ReadJobDataAtIndex(int index) => 
            new BillboardElement { Axis = _pivots[index], Target = _transformArr[index], IgnoreInterceptRenders = _ignoreList[index]};

        //======================================
        // BURST JOB: BILLBOARD
        //======================================
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct BillboardJob : IJobParallelForTransform
        {
            [WriteOnly] public NativeArray<Quaternion> RotationsToSet;
            [ReadOnly] public Vector3 CamPos;
            [ReadOnly] public Vector3 CamUp;
            [ReadOnly] public Vector3 CamBack;
            [ReadOnly] public NativeArray<PivotAxis> Pivots;
            [ReadOnly] public NativeArray<bool> IgnoreList;
            [ReadOnly] public bool UseConstraints;
            [ReadOnly] public bool IsInterceptRender;

            public void Execute(int index, TransformAccess transform)
            {
                // Must match the skip test in SetTransforms, since a skipped slot of
                // RotationsToSet is never written.
                if(IsInterceptRender && IgnoreList[index])
                    return;
                var toCam = CamPos - transform.position;
                
                bool shouldLockUp = true;

                // Each pivot zeros one or two components of the direction; X, Y and None rotate
                // with the world up, while XY, XR and YR lock up to the camera's up; a value not
                // listed keeps the full direction and the camera up.
                if (UseConstraints)
                {
                    switch (Pivots[index])
                    {
                        case PivotAxis.X:   toCam.x=0f; shouldLockUp=false; break;
                        case PivotAxis.Y:   toCam.y=0f; shouldLockUp=false; break;
                        case PivotAxis.XY:  toCam.x=0f; toCam.y=0f;         break;
                        case PivotAxis.None: shouldLockUp=false;            break;
                        case PivotAxis.XR:   toCam.x=0f;                    break;
                        case PivotAxis.YR:   toCam.y=0f;                    break;
                    }
                }
                else
                {
                    // Without constraints, Y pivots face along world back and all others take the
                    // camera's own facing, since -CamBack is the camera forward.
                    if (Pivots[index] == PivotAxis.Y)
                    {
                        shouldLockUp = false;
                        toCam = Vector3.forward;
                    }
                    else
                    {
                        toCam = CamBack;
                        shouldLockUp = true;
                    }
                }

                // A near-zero direction has no usable look rotation, so the billboard keeps its
                // current rotation.
                if (toCam.sqrMagnitude < 0.001f)
                {
                    // The threshold 0.001 on the squared length is a length of about 0.032; for
                    // example a Y pivot with the camera straight overhead zeros its only nonzero
                    // component.
                    RotationsToSet[index] = transform.rotation;
                    return;
                }

                // Forward is set to point away from the camera along the constrained direction.
                if (shouldLockUp)
                    RotationsToSet[index] = Quaternion.LookRotation(-toCam, CamUp);
                else
                    RotationsToSet[index] = Quaternion.LookRotation(-toCam);
            }
        }

        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct SetTransforms : IJobParallelForTransform
        {
            /// <summary>
            /// Freed by the job system when this job completes, which is why ScheduleJob allocates
            /// a fresh array every frame.
            /// </summary>
            [ReadOnly][DeallocateOnJobCompletion] public NativeArray<Quaternion> Rotations;
            [ReadOnly] public NativeArray<bool> IgnoreList;
            [ReadOnly] public bool IsInterceptRender;
            
            public void Execute(int index, TransformAccess transform)
            {
                if(IsInterceptRender && IgnoreList[index])
                    return;
                transform.rotation = Rotations[index];
            }
        }
    }
}
