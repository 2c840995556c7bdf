/*
 * Copies each parent transform's rotation onto a paired child transform every late update,
 * optionally in local space and with chosen Euler axes zeroed. Five containers share one index per
 * pair. LoadQuaternion reads the parents and writes the filtered rotations into _parentRotations.
 * SetChildRotation is scheduled after it and applies that list to the children.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Jobs;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    public class MatchRotationJob : LateUpdateToLateUpdateJob<MatchRotationJobElement>
    {
        private TransformAccessArray _childrenAccess;

        private TransformAccessArray _parentAccess;

        /// <summary>
        /// One entry per pair, seeded from the parent at add time and rewritten by LoadQuaternion
        /// each frame; if a parent becomes invalid, its entry keeps the last value, which
        /// SetChildRotation still applies.
        /// </summary>
        private NativeList<Quaternion> _parentRotations;

        private NativeList<bool> _isRotationLocal;

        /// <summary>
        /// Per-pair values whose low three bits choose which Euler components LoadQuaternion
        /// zeroes.
        /// </summary>
        private NativeList<ZeroedAxis> _zeroedAxes;


        protected override int JobPriority => 10001;


        protected override void BuildNativeContainers()
        {
            _childrenAccess = new TransformAccessArray(100);
            _parentAccess = new TransformAccessArray(100);
            _parentRotations = new NativeList<Quaternion>(Allocator.Persistent);
            _isRotationLocal = new NativeList<bool>(Allocator.Persistent);
            _zeroedAxes = new NativeList<ZeroedAxis>(Allocator.Persistent);
        }

        protected override void DisposeLogic()
        {
            if (_childrenAccess.isCreated) _childrenAccess.Dispose();
            if (_parentAccess.isCreated) _parentAccess.Dispose();
            if (_parentRotations.IsCreated) _parentRotations.Dispose();
            if (_isRotationLocal.IsCreated) _isRotationLocal.Dispose();
            if (_zeroedAxes.IsCreated) _zeroedAxes.Dispose();
        }

        protected override void AddJobData(MatchRotationJobElement data)
        {
            _childrenAccess.Add(data.child);
            _parentAccess.Add(data.parent);
            // Reads the parent on the main thread so the entry has a starting rotation in the same
            // space the jobs will use.
            var rot = data.isLocal ? data.parent.localRotation : data.parent.rotation;
            _parentRotations.Add(ref rot);
            _isRotationLocal.Add(ref data.isLocal);
            _zeroedAxes.Add(ref data.axis);
        }

        protected override MatchRotationJobElement ReadJobDataAtIndex(int index)
        {
            return new MatchRotationJobElement
            {
                parent = _parentAccess[index],
                child = _childrenAccess[index],
                isLocal = _isRotationLocal[index],
                axis = _zeroedAxes[index]
            };
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _childrenAccess.RemoveAtSwapBack(index);
            _parentAccess.RemoveAtSwapBack(index);
            _parentRotations.RemoveAtSwapBack(index);
            _isRotationLocal.RemoveAtSwapBack(index);
            _zeroedAxes.RemoveAtSwapBack(index);
        }

        /// <summary>
        /// Appends the new pair at the end of every list, then swap-removes index, which moves the
        /// new pair into that slot; AddJobData also reseeds the rotation entry from the new parent.
        /// </summary>
        protected override void UpdateJobData(int index, MatchRotationJobElement data)
        {
            AddJobData(data);
            RemoveJobDataAndSwapBack(index);
        }

        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            // LoadQuaternion only reads parent transforms, hence ScheduleReadOnly; the child job
            // waits on its handle because it reads the rotations LoadQuaternion writes.
            var loadHandle = new LoadQuaternion
            {
                IsLocal = _isRotationLocal.AsArray(),
                ZeroedAxis = _zeroedAxes.AsArray(),
                Rotations = _parentRotations.AsArray()
            }.ScheduleReadOnly(_parentAccess, 32, dependency);
            return new SetChildRotation
            {
                IsLocal = _isRotationLocal.AsArray(),

                Rotations = _parentRotations.AsArray()
            }.Schedule(_childrenAccess, loadHandle);
        }


        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct LoadQuaternion : IJobParallelForTransform
        {
            [ReadOnly] public NativeArray<bool> IsLocal;
            [ReadOnly] public NativeArray<ZeroedAxis> ZeroedAxis;
            [WriteOnly] public NativeArray<Quaternion> Rotations;

            public void Execute(int index, TransformAccess transform)
            {
                if (!transform.isValid)
                {
                    return;
                }

                var rot = IsLocal[index] ? transform.localRotation : transform.rotation;
                var zeroAxis = ZeroedAxis[index];
                // Bit 0 masks X, bit 1 masks Y and bit 2 masks Z. A value of 5 gives the mask
                // (1,0,1), so scaling by (0,1,0) keeps only the Y Euler angle.
                var axisMask = new Vector3(
                    1 & (byte)zeroAxis,
                    1 & ((byte)zeroAxis >> 1),
                    1 & ((byte)zeroAxis >> 2)
                );

                // The zeroing works on the angles from eulerAngles, so the result follows Unity's
                // Euler decomposition rather than the quaternion's components.
                var newEuler = Vector3.Scale(rot.eulerAngles, Vector3.one - axisMask);
                Rotations[index] = Quaternion.Euler(newEuler);
            }
        }


        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        private struct SetChildRotation : IJobParallelForTransform
        {
            [ReadOnly] public NativeArray<bool> IsLocal;
            [ReadOnly] public NativeArray<Quaternion> Rotations;

            public void Execute(int index, TransformAccess transform)
            {
                if (!transform.isValid)
                {
                    return;
                }

                // Local pairs write localRotation, so the child matches the parent's rotation
                // relative to its own parent instead of in world space.
                if (IsLocal[index])
                {
                    transform.localRotation = Rotations[index];
                    return;
                }

                transform.rotation = Rotations[index];
            }
        }
    }
}
