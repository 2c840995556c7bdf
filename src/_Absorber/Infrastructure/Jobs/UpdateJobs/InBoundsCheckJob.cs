/*
 * Tests each registered backing transform against the camera's view rectangle and reports the
 * result back to its owner. A read-only parallel job maps each position into camera-local space
 * and writes one bool per element. When the job completes, a handler subscribed on first
 * scheduling walks the owner list and passes each bool to owners that implement IBoundsChecker.
 * The transform array and the bool list share one index with the owner list.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Jobs.UpdateJobs.Interfaces;
using _Absorber.Infrastructure.Maps.ActiveMap;
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    public class InBoundsCheckJob : LateUpdateToLateUpdateJob<InBoundsCheckJobElement>
    {
        private TransformAccessArray _backingTransforms;
        private NativeList<bool> _isInMapBounds;
        
        /// <summary>
        /// Guards against adding the completion handler more than once; DisposeLogic removes it and
        /// clears the flag.
        /// </summary>
        private bool _isRegistered;
            
        public override bool CanRunJob => ActiveMap.IsValidAndLoaded;

        protected override int JobPriority => 11000;

        protected override void BuildNativeContainers()
        {
            _isInMapBounds = new NativeList<bool>(Allocator.Persistent);
            _backingTransforms = new TransformAccessArray(1000);
        }

        protected override void DisposeLogic()
        {
            if (_backingTransforms.isCreated)
                _backingTransforms.Dispose();
            if(_isInMapBounds.IsCreated)
                _isInMapBounds.Dispose();

            if (_isRegistered)
            {
                //Unregister from job complete.
                OnJobComplete -= UpdateBoundsVisibility;
                _isRegistered = false;
            }
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            // After disposal the containers are gone, so nothing is scheduled and no handler is
            // added.
            if (IsDisposed)
                return default;
            
            if (_isRegistered == false)
            {
                OnJobComplete += UpdateBoundsVisibility;
                _isRegistered = true;
            }
            
            var job = BuildJob();
            return job.ScheduleReadOnly(_backingTransforms, 32, dependency);
        }

        private void UpdateBoundsVisibility()
        {
            for (int i = 0; i < OwnerList.Count; i++)
            {
                // Index i is read from both OwnerList and _isInMapBounds, so the owner list must
                // stay in the same order as the containers.
                if (OwnerList[i] is IBoundsChecker boundsChecker)
                    boundsChecker.SetOwnerVisibility(_isInMapBounds[i]);
            }
        }
        
        private InBoundsCheck BuildJob() => new()
        {
            IsInMapBounds = _isInMapBounds.AsArray(),
            WorldToLocalMatrix = ScriptableObjectSingleton<CamHeightData>.Instance.WorldToLocalMatrix,
            AspectRatio = ScriptableObjectSingleton<CamHeightData>.Instance.AspectRatio,
            CamSize = ScriptableObjectSingleton<CamHeightData>.Instance.CameraSize
        };
        
        protected override void AddJobData(InBoundsCheckJobElement data)
        {
            _backingTransforms.Add(data.backing);
            _isInMapBounds.Add(data.isInMapBounds);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _backingTransforms.RemoveAtSwapBack(index);
            _isInMapBounds.RemoveAtSwapBack(index);
        }

        protected override void UpdateJobData(int index, InBoundsCheckJobElement data)
        {
            // The appended transform lands in slot index through swap-back and the count is
            // unchanged.
            _backingTransforms.Add(data.backing);
            _backingTransforms.RemoveAtSwapBack(index);
            _isInMapBounds[index] = data.isInMapBounds;
        }
        
        protected override InBoundsCheckJobElement ReadJobDataAtIndex(int index) => 
            new() { backing = _backingTransforms[index], isInMapBounds = _isInMapBounds[index] };
        
        
        
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct InBoundsCheck : IJobParallelForTransform
        {
            public NativeArray<bool> IsInMapBounds;
            
            [ReadOnly]
            public float4x4 WorldToLocalMatrix;

            [ReadOnly] 
            public float AspectRatio;
            
            [ReadOnly]
            public float CamSize;

            public void Execute(int index, TransformAccess transform)
            {
                // An invalid transform keeps its previous flag, which starts as the value given
                // when the element was added.
                if(transform.isValid == false)
                    return;
                
                var vec4 = math.mul(WorldToLocalMatrix , new float4(transform.position, 1f));
                // These are half extents: with CamSize 10 and AspectRatio 1.5 a point is inside
                // when |x| < 15 and |y| < 10 in camera-local space; z is not checked.
                bool isInBoundX = math.abs(vec4.x) < AspectRatio * CamSize;
                bool isInBoundY = math.abs(vec4.y) < CamSize;
                var inBounds = isInBoundX && isInBoundY;

                IsInMapBounds[index] = inBounds;
            }
        }
    }
}
