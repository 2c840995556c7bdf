/*
 * Keeps each registered mover transform attached to a setter transform plus an offset, once per
 * late update. Every element sits at the same index in ten parallel containers, so adds, removals
 * and updates must change all of them together. Scheduling chains two transform jobs. LoadPos
 * reads each setter and fills the per-frame lists for setter position, world-space offset and
 * validity. MatchPosition runs on that handle and moves each mover either straight to the target
 * or through SmoothDamp, whose velocity carries over between frames in _lerpVectors.
 */
using System;
using _Absorber.Core.Jobs;
using _Absorber.Core.Jobs.Structs;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;
using Random = UnityEngine.Random;
using Time = UnityEngine.Time;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    public class MatchPositionJob : JobIt.Runtime.Abstract.LateUpdateToLateUpdateJob<MatchPositionJobElement>
    {
        private TransformAccessArray _movers;
        [NativeDisableUnsafePtrRestriction]
        private TransformAccessArray _setters;

        /// <summary>
        /// Setter world positions captured by LoadPos this frame; MatchPosition reads this list
        /// under the name setters.
        /// </summary>
        private NativeList<Vector3> _setterPos;

        /// <summary>
        /// World-space offset that LoadPos computes each frame from _offsets, so MatchPosition
        /// never needs the setter's transform.
        /// </summary>
        private NativeList<Vector3> _offsetOut;
        private NativeList<Vector3> _offsets;
        private NativeList<bool> _smoothingLogics;
        private NativeList<float> _lerpFactors;
        /// <summary>
        /// SmoothDamp velocity for each element, read and written back by MatchPosition every
        /// frame; it starts at zero on add and UpdateJobData does not reset it.
        /// </summary>
        private NativeList<Vector3> _lerpVectors;
        private NativeList<bool> _localOffsets;
        /// <summary>
        /// Set to false by LoadPos when the setter transform is no longer valid, which makes
        /// MatchPosition leave that mover where it is for the frame.
        /// </summary>
        private NativeList<bool> _isValid;

        protected override int JobPriority => 10000;

        protected override void BuildNativeContainers()
        {
            _movers = new TransformAccessArray(1000);
            _setters = new TransformAccessArray(1000);
            _offsets = new NativeList<Vector3>(Allocator.Persistent);
            _lerpVectors = new NativeList<Vector3>(Allocator.Persistent);
            _lerpFactors = new NativeList<float>(Allocator.Persistent);
            _smoothingLogics = new NativeList<bool>(Allocator.Persistent);
            _localOffsets = new NativeList<bool>(Allocator.Persistent);
            _setterPos = new NativeList<Vector3>(Allocator.Persistent);
            _offsetOut = new NativeList<Vector3>(Allocator.Persistent);
            _isValid = new NativeList<bool>(Allocator.Persistent);
        }


        /// <summary>
        /// LoadPos only reads setter transforms, hence ScheduleReadOnly; MatchPosition is scheduled
        /// on loadHandle because it consumes the _setterPos, _offsetOut and _isValid values that
        /// LoadPos writes.
        /// </summary>
        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            var loadHandle = new LoadPos
            {
                setterPos = _setterPos.AsArray(),
                offsets = _offsets.AsArray(),
                localOffsets = _localOffsets.AsArray(),
                offsetOut = _offsetOut.AsArray(),
                isValid = _isValid.AsArray()
            }.ScheduleReadOnly(_setters, 32, dependency);

            // deltaTime is read on the main thread at scheduling and copied into the job.
            return new MatchPosition
            {
                setters = _setterPos.AsArray(),
                smoothingLogics = _smoothingLogics.AsArray(),
                lerpFactors = _lerpFactors.AsArray(),
                lerpVectors = _lerpVectors.AsArray(),
                offsets = _offsetOut.AsArray(),
                deltaTime = Time.deltaTime,
                isValid = _isValid.AsArray()
            }.Schedule(_movers, loadHandle);
        }


        protected override void DisposeLogic()
        {
            // Each container is checked with IsCreated before disposal, so anything that was never
            // allocated or is already disposed is skipped.
            if (_offsets.IsCreated)
                _offsets.Dispose();
            if (_smoothingLogics.IsCreated)
                _smoothingLogics.Dispose();
            if (_lerpFactors.IsCreated)
                _lerpFactors.Dispose();
            if (_lerpVectors.IsCreated)
                _lerpVectors.Dispose();
            if (_localOffsets.IsCreated)
                _localOffsets.Dispose();
            if (_movers.isCreated)
                _movers.Dispose();
            if (_setters.isCreated)
                _setters.Dispose();
            if (_offsetOut.IsCreated)
                _offsetOut.Dispose();
            if (_setterPos.IsCreated)
                _setterPos.Dispose();
            if (_isValid.IsCreated)
                _isValid.Dispose();
        }


        /// <summary>
        /// Appends one entry to every list to keep them index-aligned; the per-frame lists get
        /// placeholders (zero vectors, valid = true) that LoadPos overwrites before MatchPosition
        /// reads them.
        /// </summary>
        protected override void AddJobData(MatchPositionJobElement data)
        {
            _offsets.Add(ref data.offset);
            _smoothingLogics.Add(ref data.smoothing);
            _lerpFactors.Add(ref data.lerpFactor);
            var zero = Vector3.zero;
            _lerpVectors.Add(ref zero);
            _localOffsets.Add(ref data.localOffset);
            _movers.Add(data.mover);
            _setters.Add(data.setter);
            zero = Vector3.zero;
            _offsetOut.Add(ref zero);
            zero = Vector3.zero;
            _setterPos.Add(ref zero);
            var valid = true;
            _isValid.Add(ref valid);
        }

        /// <summary>
        /// RemoveAtSwapBack moves the last element into index; doing it on every container in the
        /// same call keeps them aligned, and the element that was last now lives at index.
        /// </summary>
        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _offsets.RemoveAtSwapBack(index);
            _smoothingLogics.RemoveAtSwapBack(index);
            _lerpFactors.RemoveAtSwapBack(index);
            _lerpVectors.RemoveAtSwapBack(index);
            _localOffsets.RemoveAtSwapBack(index);
            _movers.RemoveAtSwapBack(index);
            _setters.RemoveAtSwapBack(index);
            _offsetOut.RemoveAtSwapBack(index);
            _setterPos.RemoveAtSwapBack(index);
            _isValid.RemoveAtSwapBack(index);
        }

        /// <summary>
        /// Settings are overwritten in place, but transforms are replaced by appending to both
        /// arrays and then swap-removing: with [a,b,c] and index 1, Add gives [a,b,c,d] and
        /// RemoveAtSwapBack(1) gives [a,d,c].
        /// </summary>
        protected override void UpdateJobData(int index, MatchPositionJobElement data)
        {
            _offsets[index] = data.offset;
            _smoothingLogics[index] = data.smoothing;
            _lerpFactors[index] = data.lerpFactor;
            _localOffsets[index] = data.localOffset;

            _movers.Add(data.mover);
            _setters.Add(data.setter);

            _movers.RemoveAtSwapBack(index);
            _setters.RemoveAtSwapBack(index);
        }

        /// <summary>
        /// Rebuilds an element from the stored settings and transforms only; the per-frame values
        /// and the SmoothDamp velocity are not part of the result.
        /// </summary>
        protected override MatchPositionJobElement ReadJobDataAtIndex(int index)
        {
            return new MatchPositionJobElement
            {
                lerpFactor = _lerpFactors[index],
                localOffset = _localOffsets[index],
                mover = _movers[index],
                offset = _offsets[index],
                setter = _setters[index],
                smoothing = _smoothingLogics[index]
            };
        }


        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        struct LoadPos : IJobParallelForTransform
        {
            [WriteOnly] public NativeArray<Vector3> setterPos;

            [ReadOnly] public NativeArray<bool> localOffsets;
            [ReadOnly] public NativeArray<Vector3> offsets;
            [WriteOnly] public NativeArray<Vector3> offsetOut;
            [WriteOnly] public NativeArray<bool> isValid;


            public void Execute(int index, TransformAccess transform)
            {
                if (!transform.isValid)
                {
                    isValid[index] = false;
                    return;
                }

                setterPos[index] = transform.position;
                isValid[index] = true;
                // For a local offset, MultiplyPoint3x4 applies the setter's scale, rotation and
                // position, and subtracting position leaves a world vector. For example, offset
                // (0,0,1) on a setter turned 90° about Y with scale 2 gives (2,0,0).
                if (localOffsets[index])
                {
                    offsetOut[index] = transform.localToWorldMatrix.MultiplyPoint3x4(offsets[index]) - transform.position;
                    return;
                }

                offsetOut[index] = offsets[index];
            }
        }


        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        struct MatchPosition : IJobParallelForTransform
        {
            [ReadOnly] public NativeArray<Vector3> setters;
            [ReadOnly] public NativeArray<bool> smoothingLogics;
            [ReadOnly] public NativeArray<Vector3> offsets;
            [ReadOnly] public NativeArray<float> lerpFactors;
            public NativeArray<Vector3> lerpVectors;
            [ReadOnly] public float deltaTime;
            [ReadOnly] public NativeArray<bool> isValid;


            /// <summary>
            /// The transform here is the mover; it is skipped when it is invalid or its setter was
            /// flagged invalid this frame.
            /// </summary>
            public void Execute(int index, TransformAccess transform)
            {
                if (!transform.isValid || !isValid[index])
                {
                    return;
                }

                // SmoothDamp eases toward setter plus offset, using lerpFactor as the smooth time
                // and a maximum speed of 1000. It updates the velocity through ref lerpV, which is
                // stored back so the next frame continues the same motion.
                if (smoothingLogics[index])
                {
                    var lerpV = lerpVectors[index];

                    var newLerpV = Vector3.SmoothDamp(transform.position, setters[index] + offsets[index],
                        ref lerpV,
                        lerpFactors[index], 1000f, deltaTime);


                    transform.position = newLerpV;
                    lerpVectors[index] = lerpV;
                }
                else
                    transform.position = setters[index] + offsets[index];
            }
        }
    }
}
