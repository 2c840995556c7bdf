/*
 * Keeps a per-element flag saying whether each tracked object's parent is above ground, and tells
 * the owner when that flag flips. Five parallel native containers share one index per element, so
 * every add and swap-back removal touches all of them together. Each schedule first acts on the
 * flips found by the previous run: it calls RetargetTooltip on owners whose flag changed, then
 * clears those flips. After that it chains two Burst jobs: one copies parent world positions into
 * a list, and the next tests those positions against the camera height data and records new flips.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Devices;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.UpdateJobs
{
    public class InsideMapCheckJob : JobIt.Runtime.Abstract.UpdateToUpdateJob<InsideMapCheckJobElement>
    {
        /// <summary>
        /// Only used to give the bounds job one index per element and to skip destroyed objects;
        /// the test itself uses the parent position.
        /// </summary>
        TransformAccessArray _backingTransforms;
        TransformAccessArray _parentTransforms;
        NativeList<bool> _insideMapBounds;
        /// <summary>
        /// True only for one cycle after the bounds state of that element changed; new elements
        /// start false so nothing fires on the first frame.
        /// </summary>
        NativeList<bool> _doUpdate;
        NativeList<Vector3> _parentWorldPos;

        protected override void DisposeLogic()
        {
            if (_backingTransforms.isCreated) _backingTransforms.Dispose();
            if (_insideMapBounds.IsCreated) _insideMapBounds.Dispose();
            if (_doUpdate.IsCreated) _doUpdate.Dispose();
            if (_parentTransforms.isCreated) _parentTransforms.Dispose();
            if (_parentWorldPos.IsCreated) _parentWorldPos.Dispose();
        }

        protected override void AddJobData(InsideMapCheckJobElement data)
        {
            _backingTransforms.Add(data.backing);
            _insideMapBounds.Add(data.isInMapBounds);
            _doUpdate.Add(false);
            _parentTransforms.Add(data.parent);
            // Seeds the position from the main thread so the slot holds a real value before the
            // first load job overwrites it.
            _parentWorldPos.Add(data.parent.position);
        }

        protected override void BuildNativeContainers()
        {
            _backingTransforms = new TransformAccessArray(10);
            _parentTransforms = new TransformAccessArray(10);
            _parentWorldPos = new NativeList<Vector3>(Allocator.Persistent);
            _insideMapBounds = new NativeList<bool>(Allocator.Persistent);
            _doUpdate = new NativeList<bool>(Allocator.Persistent);
        }

        protected override InsideMapCheckJobElement ReadJobDataAtIndex(int index)
        {
            return new InsideMapCheckJobElement()
            {
                backing = _backingTransforms[index],
                isInMapBounds = _insideMapBounds[index],
            };
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            // All five containers are removed at the same index so the element swapped in from the
            // end stays aligned across them.
            _backingTransforms.RemoveAtSwapBack(index);
            _parentTransforms.RemoveAtSwapBack(index);
            _parentWorldPos.RemoveAtSwapBack(index);
            _insideMapBounds.RemoveAtSwapBack(index);
            _doUpdate.RemoveAtSwapBack(index);
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            if (IsDisposed)
            {
                return dependency;
            }


            // Reads flags written by the previous scheduled run on the main thread, so that run
            // must have finished before this loop executes.
            for (int i = 0; i < _insideMapBounds.Length; i++)
            {
                if (_doUpdate[i])
                {
                    ((object)OwnerList[i] as ITooltipRetargeter).RetargetTooltip(!_insideMapBounds[i]);
                    _doUpdate[i] = false;
                }
            }

            _LoadParentPositionsJob loadJob = new _LoadParentPositionsJob
            {
                parentWorldPos = _parentWorldPos.AsArray()
            };


            // Parent positions are read in parallel and written to the element's own slot; the
            // bounds job waits on this handle before reading them.
            var loadParentJob = loadJob.ScheduleReadOnly(_parentTransforms, 32, dependency);

            _InsideMapBoundsJob insideMapJob = new _InsideMapBoundsJob
            {
                insideMapBounds = _insideMapBounds.AsArray(),
                camHeight = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData(),
                doUpdate = _doUpdate.AsArray(),
                parentWorldPos = _parentWorldPos.AsArray()
            };

            // Runs after the load job, so parentWorldPos is filled for every index before any
            // bounds test reads it.
            JobHandle calc = insideMapJob.ScheduleReadOnly(_backingTransforms, 32, loadParentJob);
            return calc;
        }

        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct _LoadParentPositionsJob : IJobParallelForTransform
        {
            [WriteOnly] public NativeArray<Vector3> parentWorldPos;

            public void Execute(int index, TransformAccess transform)
            {
                parentWorldPos[index] = transform.position;
            }
        }

        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct _InsideMapBoundsJob : IJobParallelForTransform
        {
            public NativeArray<bool> doUpdate;
            public NativeArray<bool> insideMapBounds;
            [ReadOnly] public NativeArray<Vector3> parentWorldPos;
            [ReadOnly] public CamHeightStruct camHeight;

            public void Execute(int index, TransformAccess transform)
            {
                // Destroyed backing objects leave their flags unchanged, so no flip is reported
                // for them.
                if (!transform.isValid)
                {
                    return;
                }

                bool before = insideMapBounds[index];

                // Tests a point 0.025 units below the parent rather than the parent itself.
                insideMapBounds[index] = camHeight.IsAboveGround(parentWorldPos[index] + Vector3.down * 0.025f);

                // XOR is true only when the state changed, e.g. before = true, now = false gives
                // true; unchanged states give false.
                doUpdate[index] = before ^ insideMapBounds[index];
            }
        }
    }
}
